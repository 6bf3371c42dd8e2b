/*
 * Names three content kinds: URL, plain text and vCard.
 */
namespace de.talnolio.reader
{
    public enum MimeType
    {
        URL,
        TEXT,
        VCARD,
    }
}
