/*
 * Steps the player through a three-level location choice: country, then area, then township. Each
 * level is listed as toggle rows from FamilyRepo in one shared ToggleGroup. The chosen country id,
 * area name and township id are kept across steps, with -1 or an empty string meaning none, so
 * going back rebuilds the earlier level with its choice switched on. Next and cancel rebuild the
 * rows through InitLocationButton, and UpdateButtonStatus works out which buttons can be used
 * after every change. In search mode a choice at any level can be confirmed; otherwise only a
 * chosen township can.
 */
using System.Collections.Generic;
using Zallevex.JsonContractor;
using Zallevex.Repository;
using UnityEngine;
using UnityEngine.UI;


public class UI_FamilyLocationDialog : MonoBehaviour
{
    private enum LocationState
    {
        Country,
        Area,
        Township
    };

    [SerializeField]
    private Transform LocationContent;

    [SerializeField]
    private GameObject LocationData;

    [SerializeField]
    private Button BackButton;

    [SerializeField]
    private Button NextButton;

    [SerializeField]
    private Button ConfirmButton;

    private UI_Family mParent;

    /// <summary>
    /// This is the level whose rows are shown; next moves down one level and cancel moves back up
    /// one.
    /// </summary>
    private LocationState mCurrentState;

    List<GameObject> mLocationList;

    int mSelectedCountry;

    string mSelectedArea;

    int mSelectedTownship;

    /// <summary>
    /// In search mode a chosen toggle cannot be switched off by clicking it again, only replaced by
    /// another, and confirming is allowed at any level.
    /// </summary>
    bool bSearch;

    ToggleGroup mToggleGroup;

    public void Init(UI_Family parent, bool search)
    {
        mParent = parent;
        bSearch = search;

        mSelectedCountry = -1;
        mSelectedArea = string.Empty;
        mSelectedTownship = -1;

        // An existing ToggleGroup is reused, so repeated Init calls do not add another.
        mToggleGroup = gameObject.GetComponent<ToggleGroup>();
        if(mToggleGroup == null)
        {
            mToggleGroup = gameObject.AddComponent<ToggleGroup>();
        }
        mToggleGroup.allowSwitchOff = !bSearch;

        mCurrentState = LocationState.Country;

        mLocationList = new List<GameObject>();

        UpdateButtonStatus();

        InitLocationButton();
    }

    private void InitLocationButton()
    {
        ClearLocation();

        if(mCurrentState == LocationState.Country)
        {
            InitCountryButton(mSelectedCountry);
        }
        else if(mCurrentState == LocationState.Area)
        {
            InitAreaButton(mSelectedArea);
        }
        else if(mCurrentState == LocationState.Township)
        {
            InitTownshipButton(mSelectedTownship);
        }
    }

    /// <summary>
    /// Rows are keyed by country id. A row starts on only if its id equals selected; for example,
    /// selected 3 turns on the row with key 3, and no row is on when selected is -1.
    /// </summary>
    private void InitCountryButton(int selected = -1)
    {
        Dictionary<int, string> result = FamilyRepo.GetCountry();

        foreach(var pair in result)
        {
            var country = Instantiate(LocationData);
            country.GetComponent<UI_FamilyLocationData>().Init(pair.Value);

            Toggle mToggle = country.GetComponent<Toggle>();
            // isOn is set before the listener is added, so this starting value does not call
            // OnCountrySelected.
            if(selected != -1 && pair.Key == selected)
            {
                mToggle.isOn = true;
            }
            else
            {
                mToggle.isOn = false;
            }

            int sequenceid = pair.Key;
            // The listener fires on both on and off changes; the handler reads the toggle's state.
            mToggle.onValueChanged.AddListener((bool t) => { OnCountrySelected(sequenceid, mToggle); });
            // With worldPositionStays false, the row takes the content's layout instead of keeping
            // its prefab's world position.
            country.transform.SetParent(LocationContent, false);

            mLocationList.Add(country);

            mToggle.group = mToggleGroup;
        }
    }

    private void InitAreaButton(string selected = "")
    {
        // Areas arrive as names for the chosen country, so the area choice is tracked as a string.
        List<string> result = FamilyRepo.GetAreaByCountry(mSelectedCountry);

        foreach(var area in result)
        {
            var areaobj = Instantiate(LocationData);
            areaobj.GetComponent<UI_FamilyLocationData>().Init(area);

            Toggle mToggle = areaobj.GetComponent<Toggle>();
            if (!string.IsNullOrEmpty(selected) && area == selected)
            {
                mToggle.isOn = true;
            }
            else
            {
                mToggle.isOn = false;
            }

            string areaname = area;
            mToggle.onValueChanged.AddListener((bool t) => { OnAreaSelected(areaname, mToggle); });
            areaobj.transform.SetParent(LocationContent, false);

            mLocationList.Add(areaobj);

            mToggle.group = mToggleGroup;
        }
    }

    private void InitTownshipButton(int selected = -1)
    {
        // Townships arrive as a list of id-to-name maps, and every pair in every map becomes its
        // own row.
        List<Dictionary<int, string>> result = FamilyRepo.GetTownshipByArea(mSelectedArea);

        foreach(var township in result)
        {
            foreach(var pair in township)
            {
                var tship = Instantiate(LocationData);
                tship.GetComponent<UI_FamilyLocationData>().Init(pair.Value);

                Toggle mToggle = tship.GetComponent<Toggle>();
                if (selected != -1 && pair.Key == selected)
                {
                    mToggle.isOn = true;
                }
                else
                {
                    mToggle.isOn = false;
                }
                
                int sequenceid = pair.Key;
                mToggle.onValueChanged.AddListener((bool t) => { OnTownshipSelected(sequenceid, mToggle); });
                tship.transform.SetParent(LocationContent, false);

                mLocationList.Add(tship);

                mToggle.group = mToggleGroup;
            }
        }
    }

    // A toggle switched off (outside search mode) leaves nothing selected at its level. The rows
    // of the level just left are switched off as the new level's restored choice comes on; they
    // change nothing.
    private void OnCountrySelected(int sequenceid, Toggle toggle)
    {
        if(mCurrentState == LocationState.Country)
        {
            int selected = toggle.isOn ? sequenceid : -1;
            // Picking a different country clears the area and the township.
            if(mSelectedCountry != selected)
            {
                mSelectedArea = string.Empty;
                mSelectedTownship = -1;
            }
            mSelectedCountry = selected;
        }
        UpdateButtonStatus();
    }

    private void OnAreaSelected(string area, Toggle toggle)
    {
        if(mCurrentState == LocationState.Area)
        {
            string selected = toggle.isOn ? area : string.Empty;
            // Changing the area clears only the township; the country stays chosen.
            if(mSelectedArea != selected)
            {
                mSelectedTownship = -1;
            }
            mSelectedArea = selected;
        }
        UpdateButtonStatus();
    }

    private void OnTownshipSelected(int sequenceid, Toggle toggle)
    {
        if(mCurrentState == LocationState.Township)
        {
            mSelectedTownship = toggle.isOn ? sequenceid : -1;
        }
        UpdateButtonStatus();
    }

    private void UpdateButtonStatus()
    {
        if(mCurrentState == LocationState.Country)
        {
            BackButton.interactable = false;
        }
        else
        {
            BackButton.interactable = true;
        }

        // Next is never available at the township level; at the other levels it needs a choice at
        // the level being shown.
        if ((mCurrentState == LocationState.Country && mSelectedCountry == -1) ||
            (mCurrentState == LocationState.Area && string.IsNullOrEmpty(mSelectedArea)) ||
            mCurrentState == LocationState.Township)
        {
            NextButton.interactable = false;
        }
        else
        {
            NextButton.interactable = true;
        }

        if(!bSearch) //non search
        {
            // Outside search mode, confirming needs a chosen township.
            if(mCurrentState == LocationState.Township && mSelectedTownship != -1)
            {
                ConfirmButton.interactable = true;
            }
            else
            {
                ConfirmButton.interactable = false;
            }
        }
        else //search
        {
            // In search mode a choice at the level being shown is enough; for example, country 3
            // with no area can be confirmed at the country step.
            if((mCurrentState == LocationState.Country && mSelectedCountry != -1) ||
               (mCurrentState == LocationState.Area && !string.IsNullOrEmpty(mSelectedArea)) ||
               (mCurrentState == LocationState.Township && mSelectedTownship != -1))
            {
                ConfirmButton.interactable = true;
            }
            else
            {
                ConfirmButton.interactable = false;
            }
        }
    }

    public void OnCancelButton()
    {
        if(mCurrentState == LocationState.Country)
        {
            // Cancelling at the first level reports false with -1 and empty values; deeper levels
            // step back one level and rebuild it with its saved choice.
            mParent.OnLocationDialogCB(false, -1, string.Empty, -1);
        }
        else if(mCurrentState == LocationState.Area)
        {
            mCurrentState = LocationState.Country;
            InitLocationButton();
        }
        else if(mCurrentState == LocationState.Township)
        {
            mCurrentState = LocationState.Area;
            InitLocationButton();
        }

        UpdateButtonStatus();
    }

    public void OnNextButton()
    {
        if(mCurrentState == LocationState.Country)
        {
            mCurrentState = LocationState.Area;
            InitLocationButton();
        }
        else if(mCurrentState == LocationState.Area)
        {
            mCurrentState = LocationState.Township;
            InitLocationButton();
        }

        UpdateButtonStatus();
    }

    public void OnConfirmButton()
    {
        // All three saved values are passed whatever the current level.
        mParent.OnLocationDialogCB(true, mSelectedCountry, mSelectedArea, mSelectedTownship);
    }

    private void OnDisable()
    {
        ClearLocation();
    }

    private void ClearLocation()
    {
        if (mLocationList != null)
        {
            foreach (GameObject location in mLocationList)
            {
                Destroy(location);
            }
        }
    }
}
