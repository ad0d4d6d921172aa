namespace Syrora.MpHal.MetaxRuntimeModel.Expressions
{
	/// <summary>Definition of expression methods delegate type, take <c>double</c> as input and
	/// returns a <c>double</c>.</summary>
	/// <param name="inputValue">The input value.</param>
	/// <returns></returns>
	public delegate double ExpressionMethod(double inputValue);
}
