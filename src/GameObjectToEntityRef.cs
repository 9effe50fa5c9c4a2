using UnityEngine;
using Zallevex.Common.Entities;

/// <summary>
/// Sits on a map entity's object so a tap on its collider finds the entity (PlayerInput).
/// </summary>
public class GameObjectToEntityRef : MonoBehaviour
{
    public BaseClientEntity mParentEntity;
}
