/*
 * Kinds of curves drawn on the in-situ audiometry graph.
 */
namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
  public enum IsaCurveType
  {
    StimulusFrequency,
    StimulusFrequencyStored, 
    StimulusGuides,
    DisabledFrequencyBounds
  }
}
