namespace ThunderboltShare.Helpers;

public static class EnumHelper
{
    // the enum value named by text, e.g. a ComboBoxItem's Tag
    public static TEnum GetEnum<TEnum>(string text) where TEnum : struct, Enum
    {
        return Enum.Parse<TEnum>(text);
    }
}
