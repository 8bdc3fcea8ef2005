/*
 * Exposes an automatic test value and a reset that takes the selection state.
 */
namespace ZenveTec
{
    public interface ISupportsAutoTestValue
    {
        AutoTestValue AutomaticTestValue { get; }
        void ResetTestValue(bool elementIsSelected);     
    }
}
