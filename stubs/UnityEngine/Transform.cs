// Stand-in of the Unity engine (Unity 4.x API): Transform, the place of an object in the
// hierarchy. Rotation is applied about z only (the game is 2D); position and scale in full.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public class Transform : Component {
    Transform m_parent;
    internal List<Transform> m_children = new List<Transform>();
    Vector3 m_localPosition;
    Vector3 m_localScale = Vector3.one;
    Quaternion m_localRotation;

    public Vector3 localPosition {
      get { return m_localPosition; }
      set { m_localPosition = value; }
    }

    public Vector3 localScale {
      get { return m_localScale; }
      set { m_localScale = value; }
    }

    public Quaternion localRotation {
      get { return m_localRotation; }
      set { m_localRotation = value; }
    }

    public Vector3 position {
      get { return m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
      set { m_localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
    }

    // Reparenting keeps the world position, z rotation and scale, as Unity does.
    public Transform parent {
      get { return m_parent; }
      set {
        if ((object)value == (object)m_parent) return;
        Vector3 worldPosition = position;
        Vector3 worldScale = lossyScale;
        float worldAngle = angle;
        if (m_parent != null) m_parent.m_children.Remove(this);
        m_parent = value;
        if (m_parent != null) {
          m_parent.m_children.Add(this);
          Vector3 parentScale = m_parent.lossyScale;
          m_localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
          // Only the z angle is carried over here; the local x and y angles stay as they were,
          // whereas Unity keeps the full world rotation.
          m_localRotation = Quaternion.Euler(m_localRotation.eulerAngles.x, m_localRotation.eulerAngles.y, worldAngle - m_parent.angle);
        } else {
          m_localScale = worldScale;
          m_localRotation = Quaternion.Euler(m_localRotation.eulerAngles.x, m_localRotation.eulerAngles.y, worldAngle);
        }
        position = worldPosition;
      }
    }

    public Transform root {
      get { return m_parent != null ? m_parent.root : this; }
    }

    // A direct child by name, or a path of names separated by '/'.
    public Transform FindChild(string name) {
      Transform current = this;
      foreach (string part in name.Split('/')) {
        current = current.m_children.Find(delegate(Transform t) { return t.name == part; });
        if (current == null) return null;
      }
      return current;
    }

    public Vector3 TransformPoint(Vector3 position) {
      Vector3 p = m_localPosition + Rotate(new Vector3(position.x * m_localScale.x, position.y * m_localScale.y, position.z * m_localScale.z), m_localRotation.eulerAngles.z);
      return m_parent != null ? m_parent.TransformPoint(p) : p;
    }

    public Vector3 InverseTransformPoint(Vector3 position) {
      Vector3 p = m_parent != null ? m_parent.InverseTransformPoint(position) : position;
      p = Rotate(p - m_localPosition, -m_localRotation.eulerAngles.z);
      return new Vector3(p.x / m_localScale.x, p.y / m_localScale.y, p.z / m_localScale.z);
    }

    internal Vector3 lossyScale {
      get {
        Vector3 s = m_localScale;
        if (m_parent != null) s.Scale(m_parent.lossyScale);
        return s;
      }
    }

    // World z rotation in degrees.
    internal float angle {
      get { return m_localRotation.eulerAngles.z + (m_parent != null ? m_parent.angle : 0); }
    }

    static Vector3 Rotate(Vector3 v, float degrees) {
      double r = degrees * Math.PI / 180;
      float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
      return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
    }
  }
}
