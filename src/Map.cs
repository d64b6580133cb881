/*
 * Holds the stages as the DivingPoint children of this object, sorted by stage, and shows one of
 * them with a fresh board when it is selected. Gamemanager selects stages through it, toggles the
 * floor and map colliders and asks for random stages by level. Each point's best height is saved
 * to and restored from a JSON file keyed by stage number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class Map : MonoBehaviour
{
    [SerializeField]
    private GameObject boardPrefab;

    [HideInInspector]
    public DivingPoint activeDivingPoint;
    [HideInInspector]
    public int activeStage;
    [HideInInspector]
    public int playerLastStage;

    private List<DivingPoint> divingPoints;
    private BoxCollider floorCollider;
    private MeshCollider mapCollider;

    public int StageCount { get { return divingPoints.Count; } }
    public bool IsFirstStage { get { return activeStage == 0; } }
    /// <summary>
    /// TRANING ends at the highest-index stage, and other modes end once leagueScores holds
    /// AppConst.CONST.LEAGUE_STAGES entries.
    /// </summary>
    public bool IsLastStage
    {
        get
        {
            if (Gamemanager.instance.gameMode == AppConst.GAME_MODE.TRANING)
            {
                return activeStage >= (StageCount - 1);
            }
            else
            {
                return Gamemanager.instance.leagueScores.Count >= AppConst.CONST.LEAGUE_STAGES;
            }
        }
    }

    private void Awake()
    {
        divingPoints = new List<DivingPoint>(GetComponentsInChildren<DivingPoint>());
        // All points start hidden; only the selected one is shown later.
        divingPoints.ForEach(dp => dp.gameObject.SetActive(false));
        divingPoints.Sort(compareDivingPoint);

        floorCollider = this.transform.Find("Floor").GetComponent<BoxCollider>();
        mapCollider = this.transform.Find("map").GetComponent<MeshCollider>();

        // Gives the first selectDivingPoint a point to hide.
        this.activeDivingPoint = divingPoints[0];

        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        loadMapData();
    }

    private int compareDivingPoint(DivingPoint a, DivingPoint b)
    {
        if (a.stage > b.stage)
        {
            return 1;
        }
        else if (a.stage == b.stage)
        {
            return 0;
        }
        else
        {
            return -1;
        }
    }

    public void selectDivingPoint(int stage)
    {
        activeStage = stage;

        if (activeDivingPoint != null)
        {
            this.activeDivingPoint.gameObject.SetActive(false);
        }

        // The sorted list is indexed by stage value, so the right point is picked only when stages
        // run 0..StageCount-1 without gaps. Each call instantiates a new board for the point.
        this.activeDivingPoint = divingPoints[stage];
        this.activeDivingPoint.gameObject.SetActive(true);
        this.activeDivingPoint.initialize(Instantiate(boardPrefab));
    }

    public void setFloorCollider(bool enabled)
    {
        this.floorCollider.enabled = enabled;
        this.mapCollider.enabled = enabled;
    }

    public int getRandomLevelStage(int level)
    {
        // At least one point must have this level, or indexing the empty list throws.
        List<DivingPoint> stages = divingPoints.FindAll(dp => dp.level == level);
        int pick = UnityEngine.Random.Range(0, stages.Count);
        return stages[pick].stage;
    }

    public void saveMapData()
    {
        try
        {
            MapSaveFormat mapData = new MapSaveFormat();

            divingPoints.ForEach(dp =>
            {
                DivingPointSaveFormat d = new DivingPointSaveFormat();
                d.stage = dp.stage;
                d.bestHeight = dp.BestHeight;
                mapData.divingPointData.Add(d);
            });

            string json = JsonUtility.ToJson(mapData, true);
            File.WriteAllText(AppConst.CONST.SAVE_PATH_MAP, json, Encoding.UTF8);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    public void loadMapData()
    {
        MapSaveFormat mapData = new MapSaveFormat();

        try
        {
            if (!File.Exists(AppConst.CONST.SAVE_PATH_MAP))
            {
                throw new Exception("file does not exists, cannot load");
            }

            string dataAsJson = File.ReadAllText(AppConst.CONST.SAVE_PATH_MAP, Encoding.UTF8);
            JsonUtility.FromJsonOverwrite(dataAsJson, mapData);

            // Entries are matched by stage number: saved stages with no matching point are
            // skipped, and points without an entry keep their height. A missing or unreadable file
            // changes nothing.
            mapData.divingPointData.ForEach(data =>
            {
                int idx = divingPoints.FindIndex(dp => dp.stage == data.stage);

                if (idx == -1)
                {
                    return;
                }

                divingPoints[idx].BestHeight = data.bestHeight;
            });
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
}

[Serializable]
public class MapSaveFormat
{
    public List<DivingPointSaveFormat> divingPointData = new List<DivingPointSaveFormat>();
}

[Serializable]
public class DivingPointSaveFormat
{
    public int stage;
    public int bestHeight;
}
