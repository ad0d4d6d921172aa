// using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacadeInterface;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
  /// <summary>
  /// Represents the response for Get Anti Feedback Coefficients Action
  /// </summary>
  public class GetAntiFeedbackCoefficientsActionResponse : IGenericActionResponse
  {
    /// <summary>
    /// The action name for the Get Anti Feedback Coefficients
    /// </summary>
    public const string GetAntiFeedbackCoefficientsActionName = "GetAntiFeedbackCoefficients";

    /// <summary>
    /// The type for FirCoefficients
    /// </summary>
    public IFirCoefficients FirCoefficients;

    /// <summary>
    /// Gets the action name for the response
    /// </summary>
    public string ActionName => GetAntiFeedbackCoefficientsActionName;

    /// <summary>
    /// Construct a new Get Anti Feedback Coefficients Action Response with the desired properties.
    /// </summary>
    public GetAntiFeedbackCoefficientsActionResponse(double[] firCoefficientsFront, double[] firCoefficientsRear)
    {
      // The same constant name is declared here and on the action, so both must be changed
      // together to stay in step.
      FirCoefficients = (new FirCoefficients(firCoefficientsFront, firCoefficientsRear));
    }
  }
}
