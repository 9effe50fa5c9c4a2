/*
 * Lists every collection as a row made from the prefab, in the order CollectionRepo returns them.
 * Init clears the old rows first, calling each row's Clear before destroying it, so it can run
 * again. UI_AchievementCommon calls it each time the collection tab is chosen, as well as the call
 * made in Start.
 */
using UnityEngine;
using Zallevex.JsonContractor;
using Zallevex.Repository;
using System.Collections.Generic;

public class UI_Collection : MonoBehaviour
{
    public GameObject typeCollectionDataPrefab;
    public GameObject collectionListParent;

	private List<GameObject> _typeCollectionDataList = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        Init();
    }

    public void Init()
    {
        Clear();

        var list = CollectionRepo.GetDisplayOrederedList();
        for(int i = 0; i < list.Count; ++i)
        {
            GameObject typeCollectionDataObj = Instantiate(typeCollectionDataPrefab);
            typeCollectionDataObj.transform.SetParent(collectionListParent.transform, false);

            TypeCollectionData data = typeCollectionDataObj.GetComponent<TypeCollectionData>();
            // The row's id is taken from the entry's own json.collectid.
            data.Init(list[i].json.collectid, list[i]);

			_typeCollectionDataList.Add(typeCollectionDataObj);
        }
    }

    void Clear()
    {
        for(int i = 0; i < _typeCollectionDataList.Count; ++i)
        {
            TypeCollectionData data = _typeCollectionDataList[i].GetComponent<TypeCollectionData>();
            data.Clear();
            Destroy(_typeCollectionDataList[i]);
            _typeCollectionDataList[i] = null;
        }
        _typeCollectionDataList.Clear();
    }

}
