/*
 * The outcomes a validation check can report to the app.
 */
namespace AstroFarm.Enums
{
    public enum ValidateResult
    {
        Success,
        Fail,
        InUse,
        Expired
    }
}
