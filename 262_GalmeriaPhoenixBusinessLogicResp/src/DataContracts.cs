/*
 * Serializable contracts for computed response curves and for the tree of response options a
 * session supports. SupportedResponseCurves holds ResponseTypeNode entries, and each of those
 * holds curve type, stimulus type and context nodes. The copy constructors walk this tree
 * top-down, building new node objects at every level and cloning each Values array, so the copy's
 * arrays can be changed without affecting the source. ResponseCurve pairs a definition with its
 * points and compares curves with a per-coordinate tolerance.
 */
namespace Galmeria.Phoenix.BusinessLogic.ResponseManager;

using System;
using System.Runtime.Serialization;

[DataContract]
public class CurveTypeNode
{
    public CurveTypeNode() { }

    /// <summary>
    /// Throws NullReferenceException if other or other.Values is null; the same holds for every
    /// copy constructor below.
    /// </summary>
    public CurveTypeNode(CurveTypeNode other)
    {
        this.Values = (CurveType[])other.Values.Clone();
    }
    
    [DataMember] public CurveType[] Values { get; set; }
}

[DataContract, SessionDataContract]
public class ResponseCurve
{
    [DataMember]
    public ResponseDefinition Definition { get; set; }

    [DataMember]
    public Point[] Curve { get; set; }

    /// <summary>
    /// Null Definition or Curve stays null in the copy. Otherwise Curve becomes a new array, and
    /// Definition is copied through its own Copy method.
    /// </summary>
    public ResponseCurve Copy()
    {
        return new ResponseCurve()
        {
            Definition = this.Definition?.Copy(),
            Curve = (Point[])this.Curve?.Clone(),
        };
    }

    /// <summary>
    /// Points are compared pairwise by index, so the order of points matters. Each X and Y may
    /// differ by at most 0.1: for example, X values of 1000.0 and 1000.08 match, but 1000.0 and
    /// 1000.2 do not. Throws if this.Definition or either Curve is null.
    /// </summary>
    public bool Equals(ResponseCurve responseCurve)
    {
        if (responseCurve == null)
        {
            return false;
        }

        if (this.Definition.Equals(responseCurve.Definition) == false)
        {
            return false;
        }

        if (this.Curve.Length != responseCurve.Curve.Length)
        {
            return false;
        }

        for (int i = 0; i < this.Curve.Length; i++)
        {
            if (Math.Abs(this.Curve[i].X - responseCurve.Curve[i].X) > 0.1) // 0.1 HZ difference is permitted!!!
            {
                return false;
            }

            if (Math.Abs(this.Curve[i].Y - responseCurve.Curve[i].Y) > 0.1)
            {
                return false;
            }
        }

        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Requiring the exact runtime type means an instance of a derived type never equals a base
        // instance, in either direction.
        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return this.Equals((ResponseCurve)obj);
    }

    public override int GetHashCode()
    {
        // Throws if Definition or Curve is null. Integer overflow in the multiply wraps around in
        // C#'s default unchecked context.
        int hash = this.Definition.GetHashCode();

        // Only the point count is mixed in: Equals tolerates a 0.1 difference per coordinate and is
        // not transitive, so no coordinate-based value can stay consistent with it.
        hash = (hash * 174) ^ this.Curve.Length;

        return hash;
    }
}

[DataContract]
public class ResponseTypeContextNode
{
    public ResponseTypeContextNode() { }

    public ResponseTypeContextNode(ResponseTypeContextNode other)
    {
        this.Values = (ResponseTypeContext[])other.Values.Clone();
    }

    [DataMember] public ResponseTypeContext[] Values { get; set; }
}

[DataContract]
public class ResponseTypeNode
{
    public ResponseTypeNode() { }

    public ResponseTypeNode(ResponseTypeNode other)
    {
        this.Values = (ResponseType[])other.Values.Clone();

        // CurveTypes, StimulusTypes and ResponseTypeContexts on the source must all be non-null.
        // Each child is rebuilt through its own copy constructor, so the nested Values arrays are
        // cloned as well.
        int nbElements = other.CurveTypes.Length;
        this.CurveTypes = new CurveTypeNode[nbElements];
        for (int i = 0; i < nbElements; i++)
        {
            this.CurveTypes[i] = new CurveTypeNode(other.CurveTypes[i]);
        }

        nbElements = other.StimulusTypes.Length;
        this.StimulusTypes = new StimulusTypeNode[nbElements];
        for (int i = 0; i < nbElements; i++)
        {
            this.StimulusTypes[i] = new StimulusTypeNode(other.StimulusTypes[i]);
        }

        nbElements = other.ResponseTypeContexts.Length;
        this.ResponseTypeContexts = new ResponseTypeContextNode[nbElements];
        for (int i = 0; i < nbElements; i++)
        {
            this.ResponseTypeContexts[i] = new ResponseTypeContextNode(other.ResponseTypeContexts[i]);
        }
    }

    [DataMember] public ResponseType[] Values { get; set; }
    [DataMember] public CurveTypeNode[] CurveTypes { get; set; }
    [DataMember] public StimulusTypeNode[] StimulusTypes { get; set; }
    [DataMember] public ResponseTypeContextNode[] ResponseTypeContexts { get; set; }
}

[DataContract]
public class StimulusTypeNode
{
    public StimulusTypeNode() { }

    public StimulusTypeNode(StimulusTypeNode other)
    {
        this.Values = (StimuliType[])other.Values.Clone();
        // The stimulus bounds are doubles and are copied by value, so the copy's range is
        // independent of the source.
        this.MinStimulus = other.MinStimulus;
        this.MaxStimulus = other.MaxStimulus;
    }

    [DataMember] public StimuliType[] Values { get; set; }
    [DataMember] public double MinStimulus { get; set; }
    [DataMember] public double MaxStimulus { get; set; }
}

[DataContract]
public class SupportedResponseCurves
{
    [DataMember]
    public ResponseTypeNode[] Responses { get; set; }

    public SupportedResponseCurves()
    {
    }

    /// <summary>
    /// Entry point for copying the whole tree. Every ResponseTypeNode under Responses is rebuilt
    /// through its own copy constructor.
    /// </summary>
    public SupportedResponseCurves(SupportedResponseCurves other)
    {
        int nbElements = other.Responses.Length;
        this.Responses = new ResponseTypeNode[nbElements];
        for (int i = 0; i < nbElements; i++)
        {
            this.Responses[i] = new ResponseTypeNode(other.Responses[i]);
        }
    }
}
