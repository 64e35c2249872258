/// <summary>
/// Lists six book categories, numbered implicitly from MAIN at zero.
/// </summary>
public enum BOOK_TYPE
{
    MAIN,
    CHAIN,
    COVER,
    EVENT,
    COLLABO,
    FREE,
}
