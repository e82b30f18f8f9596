namespace ThunderboltShare;

public class CoreConverter
{
}
