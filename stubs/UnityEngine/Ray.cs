// Plain stand-in for the Unity engine (not Unity's code): Ray (direction kept normalized).
namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_origin;
        Vector3 m_direction;

        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }

        public Vector3 origin => m_origin;
        public Vector3 direction => m_direction;

        public Vector3 GetPoint(float distance) => m_origin + m_direction * distance;

        public override string ToString() => "Origin: " + m_origin + ", Dir: " + m_direction;
    }
}
