/*
 * Immutable two-value holder with value equality. Equals compares both items with their default
 * comparers, and GetHashCode combines the same two hashes, so equal pairs hash alike.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Threading;

internal sealed class Pair<T0, T1>
{
    private readonly T0 m_Item1;
    private readonly T1 m_Item2;

    public Pair(T0 item1, T1 item2)
    {
        m_Item1 = item1;
        m_Item2 = item2;
    }

    public T0 Item
    {
        get { return m_Item1; }
    }

    public T1 Value
    {
        get { return m_Item2; }
    }

    public override string ToString()
    {
        // Produces the first item, a separator, then the second item, wrapped in the literal
        // pieces decoded here.
        var sb = new StringBuilder(StringHelper.DecodeFromBase64("KA=="));
        sb.Append(m_Item1);
        sb.Append(StringHelper.DecodeFromBase64("LCA="));
        sb.Append(m_Item2);
        sb.Append(StringHelper.DecodeFromBase64("KQ=="));
        return sb.ToString();
    }

    public override bool Equals(object obj)
    {
        // Because the class is sealed, only a Pair of exactly the same type arguments can be
        // equal; null items are handled by EqualityComparer.Default.
        var other = obj as Pair<T0, T1>;
        if (other != null)
        {
            return EqualityComparer<T0>.Default.Equals(m_Item1, other.m_Item1) &&
                EqualityComparer<T1>.Default.Equals(m_Item2, other.m_Item2);
        }

        return false;
    }

    public override int GetHashCode()
    {
        // Each item's hash is folded in with multiply-then-add on int, so item order matters and
        // swapped values usually hash differently.
        var hash = 1663665932;
        
        hash = hash * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(m_Item1);
        hash = hash * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(m_Item2);

        return hash;
    }
}
