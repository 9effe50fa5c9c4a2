using UnityEngine;

namespace Zallevex.Common.Entities
{
    /// <summary>
    /// Base of everything EntitySystem keeps: an ID, the owning system and the kind.
    /// </summary>
    public abstract class Entity
    {
        public EntitySystem EntitySystem;
        public EntityType EntityType;
        public bool Destroyed;

        int mID;

        public int ID
        {
            get { return mID; }
        }

        public void SetID(int id)
        {
            mID = id;
        }

        /// <summary>
        /// Called once the system has dropped the entity.
        /// </summary>
        public virtual void OnRemove()
        {
        }

        /// <summary>
        /// Places the entity again after the map origin changed.
        /// </summary>
        public virtual void ResetPosition()
        {
        }

        public virtual void ResetPosition(Vector3 mapCenterDelta)
        {
        }
    }
}
