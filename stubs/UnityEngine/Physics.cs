// Stand-in of the Unity engine (Unity 4.x API): colliders and ray casts. The game casts rays along
// +z from the mouse; a collider is hit where the ray crosses its shape on the x/y plane of its
// object's transform.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public class Collider : Component {
    bool m_enabled = true;

    public bool enabled {
      get { return m_enabled; }
      set { m_enabled = value; }
    }

    public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
      hitInfo = new RaycastHit();
      if (!m_enabled || !gameObject.activeInHierarchy) return false;
      Vector3 local = transform.InverseTransformPoint(ray.m_origin);
      Vector2 uv;
      float localZ;
      if (!HitLocal(local.x, local.y, out localZ, out uv)) return false;
      Vector3 point = transform.TransformPoint(new Vector3(local.x, local.y, localZ));
      float d = point.z - ray.m_origin.z;
      if (d < 0 || d > distance) return false;
      hitInfo.m_collider = this;
      hitInfo.m_textureCoord = uv;
      return true;
    }

    // Whether the local point (x, y) lies in the shape; gives the z of the hit and the texture coordinate.
    internal virtual bool HitLocal(float x, float y, out float z, out Vector2 uv) {
      z = 0;
      uv = Vector2.zero;
      return false;
    }
  }

  public sealed class BoxCollider : Collider {
    Vector3 m_size = Vector3.one;

    public Vector3 size {
      get { return m_size; }
      set { m_size = value; }
    }

    // The box is centred on the object's origin.
    internal override bool HitLocal(float x, float y, out float z, out Vector2 uv) {
      z = -Math.Abs(m_size.z) / 2;
      uv = Vector2.zero;
      return Math.Abs(x) <= Math.Abs(m_size.x) / 2 && Math.Abs(y) <= Math.Abs(m_size.y) / 2;
    }
  }

  public sealed class MeshCollider : Collider {
    Mesh m_sharedMesh;

    public Mesh sharedMesh {
      get { return m_sharedMesh; }
      set { m_sharedMesh = value; }
    }

    // Hits the mesh's triangles; the texture coordinate is interpolated from their uv.
    internal override bool HitLocal(float x, float y, out float z, out Vector2 uv) {
      z = 0;
      uv = Vector2.zero;
      if (m_sharedMesh == null) return false;
      Vector3[] v = m_sharedMesh.m_vertices;
      Vector2[] t = m_sharedMesh.m_uv;
      int[] tri = m_sharedMesh.m_triangles;
      for (int i = 0; i + 2 < tri.Length; i += 3) {
        Vector3 a = v[tri[i]], b = v[tri[i + 1]], c = v[tri[i + 2]];
        float det = (b.y - c.y) * (a.x - c.x) + (c.x - b.x) * (a.y - c.y);
        if (det == 0) continue;
        float wa = ((b.y - c.y) * (x - c.x) + (c.x - b.x) * (y - c.y)) / det;
        float wb = ((c.y - a.y) * (x - c.x) + (a.x - c.x) * (y - c.y)) / det;
        float wc = 1 - wa - wb;
        if (wa < 0 || wb < 0 || wc < 0) continue;
        z = a.z * wa + b.z * wb + c.z * wc;
        if (t.Length == v.Length) {
          Vector2 ta = t[tri[i]], tb = t[tri[i + 1]], tc = t[tri[i + 2]];
          uv = new Vector2(ta.x * wa + tb.x * wb + tc.x * wc, ta.y * wa + tb.y * wb + tc.y * wc);
        }
        return true;
      }
      return false;
    }
  }

  public static class Physics {
    // Every enabled collider of an active object that the ray crosses.
    public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) {
      List<RaycastHit> hits = new List<RaycastHit>();
      Ray ray = new Ray(origin, direction);
      foreach (GameObject go in Engine.s_objects.ToArray()) {
        foreach (Component c in go.m_components) {
          Collider collider = c as Collider;
          RaycastHit hit;
          if (collider != null && collider.Raycast(ray, out hit, float.PositiveInfinity)) hits.Add(hit);
        }
      }
      return hits.ToArray();
    }
  }
}
