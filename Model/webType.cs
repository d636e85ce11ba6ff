/*
 * Enum with explicit values 0 to 3; none is 0, so default(webType) is none.
 */
namespace Model
{
    public enum webType
    {
        none = 0,
        http = 1,
        sockts5 = 2,
        ie = 3
    }
}
