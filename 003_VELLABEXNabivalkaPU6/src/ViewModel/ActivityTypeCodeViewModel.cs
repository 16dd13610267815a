/*
 * Wraps an activity type code string; ToString returns the code, or an empty string when it is
 * null.
 */
namespace VELLABEX.Nabivalka.PU6.ViewModel
{
  public class ActivityTypeCodeViewModel
  {
    public string ActivityTypeCode { get; set; }

    public ActivityTypeCodeViewModel(string activityTypeCode)
    {
      ActivityTypeCode = activityTypeCode;
    }

    public override string ToString()
    {
      return ActivityTypeCode ?? string.Empty;
    }
  }
}
