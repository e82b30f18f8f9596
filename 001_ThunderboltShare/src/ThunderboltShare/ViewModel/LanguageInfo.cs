/*
 * Builds a language entry's label from a culture code. A null or empty code gives the localized
 * default-language label with empty codes. A resolvable culture shows its native name, followed by
 * its English name unless the code is en-US. A code CultureInfo rejects is shown as given. The
 * label's first character is then capitalized, and ToString returns it.
 */
using System.Globalization;
using ThunderboltShare.View;

namespace ThunderboltShare.ViewModel;

public class LanguageInfo
{
    public string DisplayName { get; set; }

    public string EnglishName { get; set; }

    public string CultureCode { get; set; }

    public LanguageInfo(string cultureCode)
    {
        CultureCode = cultureCode;
        if (string.IsNullOrEmpty(cultureCode))
        {
            DisplayName = ResourceLoaderUtil.Localize("DefaultLanguage");
            // Turns null into empty, so CultureCode is never null afterwards.
            CultureCode = "";
            EnglishName = "";
        }
        else
        {
            try
            {
                CultureInfo cultureInfo = new(cultureCode);

                // For example, "fr-FR" gives "français (France) - French (France)", which is then
                // capitalized to "Français (France) - French (France)".
                if (cultureCode == "en-US")
                {
                    DisplayName = cultureInfo.NativeName.Trim();
                }
                else
                {
                    DisplayName = string.Format("{0} - {1}", cultureInfo.NativeName.Trim(), cultureInfo.EnglishName.Trim());
                }

                EnglishName = cultureInfo.EnglishName;
            }
            catch
            {
                DisplayName = cultureCode;
                EnglishName = cultureCode;
            }
        }
        DisplayName = StringUtil.CapitalizeFirstCharacter(DisplayName);
    }

    public override string ToString()
    {
        return DisplayName;
    }
}
