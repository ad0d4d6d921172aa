/*
 * Matrix trimmer that carries a typed TrimmerProperties object next to the base fields. Copy and
 * CopyTo build a new instance holding the base fields and a copy of the properties.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerManager;

[DataContract]
[SessionDataContractAttribute]
[KnownType(typeof(double[][]))]
public class MatrixTrimmer<
    T
> : MatrixTrimmer
    where T : TrimmerPropertiesBase
{
    public MatrixTrimmer() { }

    public MatrixTrimmer(MatrixTrimmer<T> matrixTrimmer)
    {
        // A null source leaves a default instance.
        if (matrixTrimmer == null) return;

        Path = matrixTrimmer.Path;
        IsReadOnly = matrixTrimmer.IsReadOnly;
        MaxLimit = matrixTrimmer.MaxLimit;
        MinDelta = matrixTrimmer.MinDelta;
        MinLimit = matrixTrimmer.MinLimit;
        Value = matrixTrimmer.Value;
        Grid = matrixTrimmer.Grid;
    }

    [DataMember]
    public T? TrimmerProperties { get; set; }

    /// <summary>
    /// Overrides the base Copy so the result stays a MatrixTrimmer&lt;T&gt; and keeps
    /// TrimmerProperties.
    /// </summary>
    public override MatrixTrimmer Copy()
    {
        var ret = new MatrixTrimmer<T>();
        CopyTo(ret);
        return ret;
    }

    protected void CopyTo(MatrixTrimmer<T> value)
    {
        if (value == null) return;

        base.CopyTo(value);
        // A null TrimmerProperties stays null; otherwise its Copy result is cast back to T.
        value.TrimmerProperties = (T?)TrimmerProperties?.Copy();
    }
}
