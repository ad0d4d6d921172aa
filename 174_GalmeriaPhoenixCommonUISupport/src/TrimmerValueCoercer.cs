/*
 * A delegate that takes any number of values as a params object array and returns one coerced
 * object; called with no arguments, input is an empty array.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public delegate object TrimmerValueCoercer(params object[] input);
