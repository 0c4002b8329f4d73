using Vector3 = UnityEngine.Vector3;
using Mathf = UnityEngine.Mathf;


namespace VerletPhysics.Internal
{
    public static class IntegrationUtils
    {
        /// <summary>
        /// Position Verlet: the last step's move, damped by exp(-deltaTime * drag), is repeated and
        /// acceleration * deltaTime² added. VerletBodyInternal.velocity inverts exactly this.
        /// </summary>
        public static class Verlet
        {
            public static void Integrate(ref Vector3 position, Vector3 previous, Vector3 acceleration, float deltaTime, float drag)
            {
                position += (position - previous) * Mathf.Exp(-deltaTime * drag) + acceleration * (deltaTime * deltaTime);
            }

            public static void Integrate(ref float position, float previous, float acceleration, float deltaTime, float drag)
            {
                position += (position - previous) * Mathf.Exp(-deltaTime * drag) + acceleration * (deltaTime * deltaTime);
            }
        }
    }
}
