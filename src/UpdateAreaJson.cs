/*
 * Holds an area update response: result code, description, reason and the list of areas.
 */
using System.Collections.Generic;
using UnityEngine;

using Zallevex.JsonContractor;

public class UpdateAreaJson
{

    #region Properties
    public int result;
    public string description;
    public string reason;
    public List<Obsanex.JsonContracts.AreaJson> areas;
    #endregion

}
