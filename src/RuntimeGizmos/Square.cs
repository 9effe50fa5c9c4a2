/*
 * Holds the four corner points of a square and exposes them through a read-only indexer.
 */
using UnityEngine;

namespace RuntimeGizmos
{
    public struct Square
    {
        public Vector3 bottomLeft;
        public Vector3 bottomRight;
        public Vector3 topLeft;
        public Vector3 topRight;

        public Vector3 this[int index]
        {
            get
            {
                // Indexes 0 to 3 return the corners in field order, 4 repeats bottomLeft, and any
                // other value, negatives included, falls through to Vector3.zero.
                switch (index)
                {
                    case 0:
                        return bottomLeft;
                    case 1:
                        return bottomRight;
                    case 2:
                        return topLeft;
                    case 3:
                        return topRight;
                    case 4:
                        return bottomLeft;
                }

                return Vector3.zero;
            }
        }
    }
}
