/*
 * Declares an empty class with no fields or methods.
 */
namespace Model
{
    public class BizType
    {
    }
}
