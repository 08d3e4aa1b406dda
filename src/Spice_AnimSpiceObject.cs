/*
 * Holds the source and target spice type and slot index of one animated token; every value starts
 * at -1, and Init sets all of them except the target type.
 */
using UnityEngine;

public class Spice_AnimSpiceObject : MonoBehaviour
{
    private int fromSpiceType = -1;
    private int toSpiceType = -1;
    private int fromIndex = -1;
    private int toIndex = -1;

    /// <summary>
    /// Leaves toSpiceType untouched, so it stays -1 unless SetToSpiceType is called.
    /// </summary>
    public void Init(int fromSpiceType, int fromIndex, int toIndex)
    {
        this.fromSpiceType = fromSpiceType;
        this.fromIndex = fromIndex;
        this.toIndex = toIndex;
    }

    public void SetFromIndex(int fromIndex)
    {
        this.fromIndex = fromIndex;
    }

    public void SetToIndex(int toIndex)
    {
        this.toIndex = toIndex;
    }

    public void SetFromSpiceType(int fromSpiceType)
    {
        this.fromSpiceType = fromSpiceType;
    }

    public void SetToSpiceType(int toSpiceType)
    {
        this.toSpiceType = toSpiceType;
    }

    public int GetFromIndex()
    {
        return fromIndex;
    }

    public int GetToIndex()
    {
        return toIndex;
    }

    public int GetFromSpiceType()
    {
        return fromSpiceType;
    }

    public int GetToSpiceType()
    {
        return toSpiceType;
    }
}
