/*
 * A display name paired with an integer value, used for diagnostics workload choices.
 */
namespace ThunderboltShare.ViewModel;

public class ComboBoxData
{
    public string Name { get; set; }
    public int Value { get; set; }
}
