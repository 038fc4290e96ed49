using GameSparks.RT;
using UnityEngine;

/// <summary>
/// Maps Unity vectors onto an RTVector at an index. Setters return the same data so calls can be
/// chained.
/// </summary>
public static class RTDataExtensions
{

    #region Vector2

    /// <summary>
    /// Sets the specified index.
    /// </summary>
    public static RTData SetVector2(this RTData data, uint index, Vector2 vector2)
    {
        // Only x and y are set; z and w stay unset.
        data.SetRTVector(index, new RTVector(vector2.x, vector2.y));

        return data;
    }

    /// <summary>
    /// Returns vector2 or null if not set at the specified index.
    /// </summary>
    public static Vector2? GetVector2(this RTData data, uint index)
    {
        // Does not check z, so a vector stored as Vector3 or Vector4 at this index is read as its
        // x and y.
        if (data.GetRTVector(index).HasValue)
        {
            var vec = data.GetRTVector(index).Value;

            // Reading Value throws InvalidOperationException if x or y is unset.
            return new Vector2(vec.x.Value, vec.y.Value);
        }

        return null;
    }

    #endregion

    #region Vector3

    /// <summary>
    /// Sets the specified Vector3
    /// </summary>
    public static RTData SetVector3(this RTData data, uint index, Vector3 vector3)
    {
        data.SetRTVector(index, new RTVector(vector3.x, vector3.y, vector3.z));

        return data;
    }

    /// <summary>
    /// Returns Vector3 or null if not set at the specified index.
    /// </summary>
    public static Vector3? GetVector3(this RTData data, uint index)
    {
        if (data.GetRTVector(index).HasValue)
        {
            var vec = data.GetRTVector(index).Value;
            
            // A vector stored with only x and y reads as null here rather than with z as 0.
            if (vec.z.HasValue == false)
                return null;

            return new Vector3(vec.x.Value, vec.y.Value, vec.z.Value);
        }

        return null;
    }

    #endregion

    #region Vector4

    /// <summary>
    /// Sets the specified Vector4
    /// </summary>
    public static RTData SetVector4(this RTData data, uint index, Vector4 vector4)
    {
        data.SetRTVector(index, new RTVector(vector4.x, vector4.y, vector4.z, vector4.w));

        return data;
    }
    
    /// <summary>
    /// Returns Vector4 or null if not set at the specified index.
    /// </summary>
    public static Vector4? GetVector4(this RTData data, uint index)
    {
        if (data.GetRTVector(index).HasValue)
        {
            var vec = data.GetRTVector(index).Value;

            // Only w is checked; z is read with Value on the assumption that it is set whenever w
            // is.
            if (vec.w.HasValue == false)
                return null;

            return new Vector4(vec.x.Value, vec.y.Value, vec.z.Value, vec.w.Value);
        }

        return null;
    }

    #endregion
}
