// Stand-in for the Unity engine's physics queries: sphere casts against box colliders, and the
// project's layer names. Only what the game's scripts, the example and the tests call.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal, // as Unity is set up by default: triggers are hit
        Ignore
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class LayerMask
    {
        // Unity's built-in layers, then the project's user layers.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Car", "Players" };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
    }

    public static class Physics
    {
        // Sweeps the sphere against each box grown by the radius; boxes it starts inside are not hit.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float nearest = float.MaxValue;
            var boxes = GameObject.scene.Where(g => (layerMask & 1 << g.layer) != 0).SelectMany(g => g.components).OfType<BoxCollider>();
            foreach (var box in boxes.Where(b => !(b.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)))
            {
                Vector3 min = box.transform.position - box.size / 2f;
                Vector3 max = box.transform.position + box.size / 2f;
                float enter = 0f, exit = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    float o = Axis(origin, i), d = Axis(dir, i), lo = Axis(min, i) - radius, hi = Axis(max, i) + radius;
                    if (Math.Abs(d) < 1e-8f)
                    {
                        if (o < lo || o > hi)
                        {
                            exit = -1f;
                        }
                        continue;
                    }
                    float t0 = (lo - o) / d, t1 = (hi - o) / d;
                    enter = Math.Max(enter, Math.Min(t0, t1));
                    exit = Math.Min(exit, Math.Max(t0, t1));
                }
                if (enter > 0f && enter <= exit && enter < nearest)
                {
                    nearest = enter;
                    // The contact is the box's point closest to the sphere's centre there.
                    Vector3 c = origin + dir * enter;
                    hitInfo.point = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
                }
            }
            return nearest < float.MaxValue;
        }

        static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
    }
}
