/*
 * Image type values; the default, zero, is Bmp rather than None.
 */
namespace LanguageResource.Enums
{
    public enum MIMETypeEnum
    {
        Bmp,
        Jpg,
        Gif,
        Png,
        X_Png,
        None
    }
}
