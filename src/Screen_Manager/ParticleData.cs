using Microsoft.Xna.Framework;

namespace Screen_Manager
{
    /// <summary>
    /// A struct is a little bit faster for calculations since
    /// it is held on the stack instead of the heap
    /// </summary>
    public struct ParticleData
    {
        public float BirthTime;
        public float MaxAge;
        public Vector2 OrginalPosition;
        public Vector2 Accelaration;
        public Vector2 Direction;
        public int Texture;
        public int Rotation;
        #region Set each game update
        /// <summary>
        /// The fields below are recomputed on every UpdateParticles call; the ones above are fixed
        /// when the particle is created. A copy read from a list must be stored back after changes.
        /// </summary>
        public Vector2 Position;
        public float Scaling;
        public Color ModColor;
        #endregion
    }
}
