/*
 * Exception type for rejected arguments, used by StringUtil when a length is negative.
 */
namespace ThunderboltShareCore;
public class InvalidArgumentException : ArgumentException
{
    public InvalidArgumentException() : base() { }
    public InvalidArgumentException(string msg) : base(msg) { }
}
