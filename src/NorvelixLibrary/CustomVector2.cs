using System;

namespace NorvelixLibrary
{
    /// <summary>
    /// A position that BinaryFormatter can save, since the engine's Vector2 is kept out of the save.
    /// </summary>
    [Serializable]
    public class CustomVector2
    {
        public float x;
        public float y;

        public CustomVector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
