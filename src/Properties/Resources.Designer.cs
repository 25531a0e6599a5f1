/*
 * The strings of Resources.resx, read through a ResourceManager. Kept in the repository because
 * the markup compiler builds the code once more without running resx code generation.
 */
namespace ezmemo.Properties;

/// <summary>
/// Strongly typed access to the program's strings.
/// </summary>
public class Resources
{
    private static global::System.Resources.ResourceManager? _resourceManager;

    /// <summary>The culture used to look up strings; null for the current UI culture.</summary>
    public static global::System.Globalization.CultureInfo? Culture { get; set; }

    /// <summary>The manager that reads the embedded strings.</summary>
    public static global::System.Resources.ResourceManager ResourceManager =>
        _resourceManager ??= new global::System.Resources.ResourceManager("ezmemo.Properties.Resources", typeof(Resources).Assembly);

    /// <summary>Turn off this alarm?</summary>
    public static string Alarm_ConfirmTurnOff => ResourceManager.GetString("Alarm_ConfirmTurnOff", Culture)!;

    /// <summary>Every day {0}</summary>
    public static string Alarm_Daily => ResourceManager.GetString("Alarm_Daily", Culture)!;

    /// <summary>Every day</summary>
    public static string Alarm_EveryDay => ResourceManager.GetString("Alarm_EveryDay", Culture)!;

    /// <summary>Once</summary>
    public static string Alarm_Once => ResourceManager.GetString("Alarm_Once", Culture)!;

    /// <summary>Every day from ... to ...</summary>
    public static string Alarm_Period => ResourceManager.GetString("Alarm_Period", Culture)!;

    /// <summary>Select a date range.</summary>
    public static string Alarm_SelectDateRange => ResourceManager.GetString("Alarm_SelectDateRange", Culture)!;

    /// <summary>Time</summary>
    public static string Alarm_Time => ResourceManager.GetString("Alarm_Time", Culture)!;

    /// <summary>Alarm</summary>
    public static string Alarm_Title => ResourceManager.GetString("Alarm_Title", Culture)!;

    /// <summary>More colours...</summary>
    public static string Color_More => ResourceManager.GetString("Color_More", Culture)!;

    /// <summary>Cancel</summary>
    public static string Common_Cancel => ResourceManager.GetString("Common_Cancel", Culture)!;

    /// <summary>Error</summary>
    public static string Common_Error => ResourceManager.GetString("Common_Error", Culture)!;

    /// <summary>Notice</summary>
    public static string Common_Notice => ResourceManager.GetString("Common_Notice", Culture)!;

    /// <summary>OK</summary>
    public static string Common_OK => ResourceManager.GetString("Common_OK", Culture)!;

    /// <summary>Save</summary>
    public static string Common_Save => ResourceManager.GetString("Common_Save", Culture)!;

    /// <summary>Fri</summary>
    public static string DayOfWeek_Fri => ResourceManager.GetString("DayOfWeek_Fri", Culture)!;

    /// <summary>Mon</summary>
    public static string DayOfWeek_Mon => ResourceManager.GetString("DayOfWeek_Mon", Culture)!;

    /// <summary>Sat</summary>
    public static string DayOfWeek_Sat => ResourceManager.GetString("DayOfWeek_Sat", Culture)!;

    /// <summary>Sun</summary>
    public static string DayOfWeek_Sun => ResourceManager.GetString("DayOfWeek_Sun", Culture)!;

    /// <summary>Thu</summary>
    public static string DayOfWeek_Thu => ResourceManager.GetString("DayOfWeek_Thu", Culture)!;

    /// <summary>Tue</summary>
    public static string DayOfWeek_Tue => ResourceManager.GetString("DayOfWeek_Tue", Culture)!;

    /// <summary>Wed</summary>
    public static string DayOfWeek_Wed => ResourceManager.GetString("DayOfWeek_Wed", Culture)!;

    /// <summary>Save as</summary>
    public static string Dialog_SaveAs => ResourceManager.GetString("Dialog_SaveAs", Culture)!;

    /// <summary>PNG image (*.png)|*.png|JPEG image (*.jpg;*.jpeg)|*.jpg;*.jpeg|Bitmap image (*.bmp)|*.bmp|GIF image (*.gif)|*.gif</summary>
    public static string File_ImageFilter => ResourceManager.GetString("File_ImageFilter", Culture)!;

    /// <summary>Delete</summary>
    public static string Image_Delete => ResourceManager.GetString("Image_Delete", Culture)!;

    /// <summary>View</summary>
    public static string Image_View => ResourceManager.GetString("Image_View", Culture)!;

    /// <summary>Unlock</summary>
    public static string Lock_Unlock => ResourceManager.GetString("Lock_Unlock", Culture)!;

    /// <summary>Hide memos</summary>
    public static string Main_HideMemos => ResourceManager.GetString("Main_HideMemos", Culture)!;

    /// <summary>Show memos</summary>
    public static string Main_ShowMemos => ResourceManager.GetString("Main_ShowMemos", Culture)!;

    /// <summary>Image</summary>
    public static string Memo_Image => ResourceManager.GetString("Memo_Image", Culture)!;

    /// <summary>Saved</summary>
    public static string Memo_Saved => ResourceManager.GetString("Memo_Saved", Culture)!;

    /// <summary>Title</summary>
    public static string Memo_TitlePlaceholder => ResourceManager.GetString("Memo_TitlePlaceholder", Culture)!;

    /// <summary>The date range is not in the form yyyy-MM-dd ~ yyyy-MM-dd.</summary>
    public static string Msg_InvalidDateFormat => ResourceManager.GetString("Msg_InvalidDateFormat", Culture)!;

    /// <summary>Choose the date range of the alarm.</summary>
    public static string Msg_InvalidDateRange => ResourceManager.GetString("Msg_InvalidDateRange", Culture)!;

    /// <summary>A memo can hold at most {0} images.</summary>
    public static string Msg_MaxImageLimit => ResourceManager.GetString("Msg_MaxImageLimit", Culture)!;

    /// <summary>The image has been saved.</summary>
    public static string Msg_SaveComplete => ResourceManager.GetString("Msg_SaveComplete", Culture)!;

    /// <summary>The image could not be saved.</summary>
    public static string Msg_SaveError => ResourceManager.GetString("Msg_SaveError", Culture)!;

    /// <summary>Password again</summary>
    public static string Password_ConfirmPlaceholder => ResourceManager.GetString("Password_ConfirmPlaceholder", Culture)!;

    /// <summary>Password (4 or more characters)</summary>
    public static string Password_Placeholder => ResourceManager.GetString("Password_Placeholder", Culture)!;

    /// <summary>Title</summary>
    public static string Password_TitlePlaceholder => ResourceManager.GetString("Password_TitlePlaceholder", Culture)!;

    /// <summary>Sign in</summary>
    public static string Settings_Login => ResourceManager.GetString("Settings_Login", Culture)!;

    /// <summary>Opacity</summary>
    public static string Settings_Opacity => ResourceManager.GetString("Settings_Opacity", Culture)!;

    /// <summary>Points</summary>
    public static string Settings_Point => ResourceManager.GetString("Settings_Point", Culture)!;

    /// <summary>Set password</summary>
    public static string Settings_SetPassword => ResourceManager.GetString("Settings_SetPassword", Culture)!;

    /// <summary>Current version</summary>
    public static string Update_Current => ResourceManager.GetString("Update_Current", Culture)!;

    /// <summary>The update failed.</summary>
    public static string Update_Failed => ResourceManager.GetString("Update_Failed", Culture)!;

    /// <summary>Later</summary>
    public static string Update_Later => ResourceManager.GetString("Update_Later", Culture)!;

    /// <summary>Latest version</summary>
    public static string Update_Latest => ResourceManager.GetString("Update_Latest", Culture)!;

    /// <summary>Remind me in a week</summary>
    public static string Update_Next1Week => ResourceManager.GetString("Update_Next1Week", Culture)!;

    /// <summary>Update now</summary>
    public static string Update_Now => ResourceManager.GetString("Update_Now", Culture)!;

    /// <summary>Starting the update...</summary>
    public static string Update_Starting => ResourceManager.GetString("Update_Starting", Culture)!;

    /// <summary>A new version is available</summary>
    public static string Update_Title => ResourceManager.GetString("Update_Title", Culture)!;

    /// <summary>Enter a password.</summary>
    public static string Validation_EnterPassword => ResourceManager.GetString("Validation_EnterPassword", Culture)!;

    /// <summary>The password needs at least 4 characters.</summary>
    public static string Validation_PasswordMinLength => ResourceManager.GetString("Validation_PasswordMinLength", Culture)!;

    /// <summary>The passwords do not match.</summary>
    public static string Validation_PasswordMismatch => ResourceManager.GetString("Validation_PasswordMismatch", Culture)!;

    /// <summary>Wrong password.</summary>
    public static string Validation_WrongPassword => ResourceManager.GetString("Validation_WrongPassword", Culture)!;
}
