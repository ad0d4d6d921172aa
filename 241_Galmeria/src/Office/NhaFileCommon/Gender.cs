/*
 * Client gender, with Undefined = 0 as the default value.
 */
namespace Galmeria.Office.NhaFileCommon
{
    public enum Gender
    {
        Undefined = 0,
        Male,
        Female
    }
}
