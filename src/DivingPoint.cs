using UnityEngine;

/// <summary>
/// One stage's platform: where the player starts, which way it faces, and the board placed on it.
/// Tracks the best height the active player reaches here.
/// </summary>
public class DivingPoint : MonoBehaviour
{
    [SerializeField]
    public int stage;
    [SerializeField]
    public int level;
    [SerializeField]
    public Transform startPoint;
    /// <summary>
    /// Only the last-level points have one; it is null on the others.
    /// </summary>
    [SerializeField]
    public Transform leagueEndPosition;

    public Quaternion direction { get { return transform.rotation; } }
    public int BestHeight { get { return bestHeight; } set { bestHeight = value; } }

    private int bestHeight;
    private GameObject board;

    private void Update()
    {
        Player player = Gamemanager.instance.ActivePlayer;
        if (player == null || !player.gameObject.activeInHierarchy)
        {
            return;
        }

        // Whole metres above the start point, e.g. 3.9 m counts as 3.
        int height = Mathf.FloorToInt(player.transform.position.y - startPoint.position.y);
        if (height > bestHeight)
        {
            bestHeight = height;
        }
    }

    public void initialize(GameObject board)
    {
        if (this.board != null)
        {
            Destroy(this.board);
        }

        this.board = board;
        board.transform.SetParent(transform);
        board.transform.position = transform.position;
        board.transform.rotation = direction;
    }
}
