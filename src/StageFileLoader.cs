/*
 * Loads stage definitions into one dictionary per stage type, keyed by stage index. Init clears
 * the dictionaries, then reads a StageDataArray from an asset bundle on external storage. It falls
 * back to the built-in XML resource when the bundle or its data cannot be loaded. The getters read
 * those dictionaries, so Init must run first. The first component to wake becomes the shared
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageFileLoader : MonoBehaviour
{
    public enum eStageType
    {
        eStageType_Normal = 0,
        eStageType_Infinite,
    }

    private static StageFileLoader Instance;
    private const string StageDataFileName = "Data/stagedata";
    private int GetNormalStageCount = 0;

    private const string bundleName = "data.bundle";
    private const string assetBundleDirectory = "Assets/Donwloads/";

    [System.Serializable]
    public class StageDataArray
    {
        public StageData[] StageDatas;
    }

    /// <summary>
    /// Sized from the enum: slot 0 is Normal and slot 1 is Infinite.
    /// </summary>
    Dictionary<int, StageData>[] StageDataDictionary = new Dictionary<int, StageData>[(int)eStageType.eStageType_Infinite + 1] {
        new Dictionary<int, StageData>(),
        new Dictionary<int, StageData>()
    };

    public static StageFileLoader GetInstance()
    {
        return Instance;
    }


    void Awake()
    {
        // A later duplicate destroys its own component, and the first one stays across scene
        // loads.
        if (Instance != this && Instance != null)
        {
            GameObject.Destroy(this);
        }
        else
        {
            Instance = this;
            GameObject.DontDestroyOnLoad(this);
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void Load()
    {
        StageDataArray stageDataArray = null;

        AssetBundle bundle = LoadAssetFromLocalDisk();
        if(bundle != null)
        {
            stageDataArray = (StageDataArray)XMLManager.LoadDataByAssetBundle(bundle, typeof(StageDataArray));
            Debug.Log("Stage Data Load From AssetBundle!!");
        }

        if (stageDataArray == null)
        {
            stageDataArray = (StageDataArray)XMLManager.LoadDataByInternalPath(StageDataFileName, typeof(StageDataArray));
            Debug.Log("Stage Data Load From InternalBuffer!!");
        }

        int ExpectedIndex       = 0;
        int StageDataTypeIndex  = 0;

        // Splits the list at breaks in index order: an entry stays in the current type while its
        // index is one more than the last. For example, indices 1,2,3,1,2 put 1 to 3 in Normal,
        // and since 1 is not the expected 4, put 1 and 2 in Infinite.
        foreach (var it in stageDataArray.StageDatas)
        {
            // ExpectedIndex 0 means no entry has been read yet, so the first entry sets the starting
            // index.
            if (ExpectedIndex == 0)
                ExpectedIndex = it.Index;

            if (ExpectedIndex != it.Index)
            {
                ExpectedIndex = it.Index;
                StageDataTypeIndex++;
            }

            ExpectedIndex++;

            StageDataDictionary[StageDataTypeIndex].Add(it.Index, it);
        }
    }

    public void Init()
    {
        foreach(var it in StageDataDictionary)
        {
            it.Clear();
        }

        Load();
    }

    public StageData GetStageDataByStageIndex(int StageIndex, int StageType = (int)eStageType.eStageType_Normal)
    { 
        // The Dictionary indexer throws KeyNotFoundException for an index that was not loaded.
        return StageDataDictionary[StageType][StageIndex];
    }

    public int GetStageCount(int StageType = (int)eStageType.eStageType_Normal)
    {
        return StageDataDictionary[StageType].Count;
    }

    AssetBundle LoadAssetFromLocalDisk()
    {
        // LoadFromFile returns null when the file cannot be loaded, which sends Load to the
        // built-in XML.
        return AssetBundle.LoadFromFile(System.IO.Path.Combine(XMLManager.PathForExternalFile(assetBundleDirectory), bundleName));
    }
}
