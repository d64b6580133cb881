/*
 * In training mode, tints the spring board from cyan toward red as the board bends while the
 * player is JUMPING. Board segments report themselves through SpringCollideChecker, and the
 * largest z rotation among the reported segments sets the tint. The jump guide shows only for
 * training stages below 6. Outside training mode the board uses its original material and hides
 * the guide.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpringBoard : MonoBehaviour
{
    [SerializeField]
    private SkinnedMeshRenderer mesh;
    [SerializeField]
    private Material originMat, colorMat;
    [SerializeField]
    private Transform jumpGuide;

    private Gamemanager gamemanager;
    private Player player;
    private Material boardMaterial;
    private List<Transform> boardParts = new List<Transform>();

    /// <summary>
    /// Colours in 0..1 RGB; colorStep is the step from cyan toward red.
    /// </summary>
    private Vector3 fromColor = new Vector3(159f, 231f, 233f) / 255f;
    private Vector3 toColor = new Vector3(255f, 50f, 91f) / 255f;
    private Vector3 colorStep = new Vector3();

    private void Awake()
    {
        // fromColor minus colorStep times v moves toward toColor, reaching it exactly at v = 1.
        colorStep = fromColor - toColor;
        // The guide is looked up as a child named JumpGuide, replacing the serialized reference.
        jumpGuide = transform.Find("JumpGuide");
    }

    private void OnEnable()
    {
        // 비활성화인 상태에서 했을 경우 오류 수정을 위해 일단 가드 걸어놓음
        if (gamemanager == null)
        {
            gamemanager = Gamemanager.instance;
        }

        if (gamemanager.gameMode != AppConst.GAME_MODE.TRANING)
        {
            mesh.material = originMat;
            jumpGuide.gameObject.SetActive(false);
            return;
        }

        if (gamemanager.map.activeStage < 6)
        {
            jumpGuide.gameObject.SetActive(true);
        }
        else
        {
            jumpGuide.gameObject.SetActive(false);
        }

        // Training setup: the player is fetched, the part list starts empty and the tint material
        // is applied.
        player = gamemanager.ActivePlayer;
        boardParts = new List<Transform>();
        mesh.material = colorMat;
        // Reading mesh.material returns the renderer's own instance, so tint changes do not alter
        // the colorMat asset.
        boardMaterial = mesh.material;
    }

    private void FixedUpdate()
    {
        if (gamemanager.gameMode != AppConst.GAME_MODE.TRANING)
        {
            return;
        }

        if (gamemanager == null || player == null)
        {
            return;
        }
        if (player.playerState != AppConst.PLAYER_STATE.JUMPING)
        {
            return;
        }

        // The baseline is 105 degrees; for example, a maximum of 110 gives colorValue 0.5, the
        // midpoint colour, and 115 gives toColor.
        float maxAngle = 105f;
        boardParts.ForEach(tr => {
            maxAngle = Mathf.Max(maxAngle, tr.eulerAngles.z);
        });

        float colorValue = (maxAngle - 105f) / 10f;
        Vector3 resultColor = fromColor - (colorStep * colorValue);

        boardMaterial.color = new Color(resultColor.x, resultColor.y, resultColor.z);
    }

    public void addBoardPart(Transform tr)
    {
        // The list accepts duplicates, and each remove takes out only one entry.
        boardParts.Add(tr);
    }

    public void removeBoardPart(Transform tr)
    {
        boardParts.Remove(tr);
    }
}
