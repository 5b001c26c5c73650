namespace iPrint.Net.Ipp
{
    //
    // Summary:
    //     Value tags for IPP Attributes
    public enum ValueTag : sbyte
    {
        //
        // Summary:
        //     Value has not been supplied
        OUTOFBAND_UNSUPPORTED = 16,
        //
        // Summary:
        //     Printer should use it's default attribute value
        OUTOFBAND_DEFAULT = 0x11,
        //
        // Summary:
        //     Printer supports attribute values but its unknown
        OUTOFBAND_UNKNOWN = 18,
        //
        // Summary:
        //     Printer supports the attribute, but there is no value because missing context
        OUTOFBAND_NO_VALUE = 19,
        //
        // Summary:
        //     Printer doesnt support client tryng to set the attribute value
        OUTOFBAND_NOT_SETTABLE = 21,
        //
        // Summary:
        //     Client trying to remove the attribute
        OUTOFBAND_DELETE_ATTRIBUTE = 22,
        //
        // Summary:
        //     Client trying to define a job or printer value to be administrator defined
        OUTOFBAND_ADMIN_DEFINE = 23,
        //
        // Summary:
        //     Value is reserved by IPP protocol
        INTEGER_RESERVED = 32,
        //
        // Summary:
        //     Generic integer value. 32 Bit Signed
        INTEGER_INTEGER = 33,
        //
        // Summary:
        //     Boolean Value (0 = False|no, 1 = True|yes)
        INTEGER_BOOLEAN = 34,
        //
        // Summary:
        //     Enumerated value. 32 Bit signed integer
        INTEGER_ENUM = 35,
        //
        // Summary:
        //     Value is unspecified format
        OCTETSTRING_UNSPECIFIEDFORMAT = 48,
        //
        // Summary:
        //     Date and time value as defined in RFC 1903
        OCTETSTRING_DATETIME = 49,
        //
        // Summary:
        //     Resolution is dots People to define dimension of print media
        OCTETSTRING_RESOLUTION = 50,
        //
        // Summary:
        //     Range of period or ordered sequence. Contains two integers representing upper
        //     and lower bounds inclusively
        OCTETSTRING_RANGEOFINTEGER = 51,
        //
        // Summary:
        //     Attribute has a collection of attributes
        OCTETSTRING_BEGIN_COLLECTION = 52,
        //
        // Summary:
        //     less formatted variable length data. Containst language and text (maximum 1023
        //     octets used)
        OCTETSTRING_TEXT_WITH_LANG = 53,
        //
        // Summary:
        //     used in place of histroical name string value. Allows variable length data maximum
        //     of 255 octets to specify name. Contains language and text
        OCTETSTRING_NAME_WITH_LANG = 54,
        //
        // Summary:
        //     Encodes 'end-collection' value
        OUTOFBAND_END_COLLECTION = 55,
        //
        // Summary:
        //     Character string values are embeded printable charactes. Containst leading
        //     length of octets indicated ether 0 length, 8-bit length or 15-bit length
        CHARACTERSTRING_RESERVED = 64,
        //
        // Summary:
        //     used in place of histroical text string value. Sequence of UTF-8 characters with
        //     leading octets indicating length. Character limit same as TEXT_WITH_LANGUAGE.
        //     Attribute has not specified language
        CHARACTERSTRING_TEXT_NO_LANG = 65,
        //
        // Summary:
        //     used in place of histroical name string value. Sequence of UTF-8 characters
        //     with leading octets indicating length. Limit 255 octets. Attribute has not
        //     specified language
        CHARACTERSTRING_NAME_NO_LANG = 66,
        //
        // Summary:
        //     Value is reserved by IPP protocol
        CHARACTERSTRING_RESERVED2 = 67,
        //
        // Summary:
        //     sequence of printable us-ascii characters that generally are translated by
        //     a program to be displayed
        CHARACTERSTRING_KEYWORD = 68,
        //
        // Summary:
        //     absolute uri as defined in RFC 2396
        CHARACTERSTRING_URI = 69,
        //
        // Summary:
        //     scheme component of RFC 2396
        CHARACTERSTRING_URISCHEME = 70,
        //
        // Summary:
        //     coded character set value as define in IETF RFC 2978
        CHARACTERSTRING_CHARSET = 71,
        //
        // Summary:
        //     a natural language value as define in RFC 1766
        CHARACTERSTRING_NATURAL_LANG = 72,
        //
        // Summary:
        //     a mime media type value as define in RFC 2045 and RFC 2046
        CHARACTERSTRING_MIMEMEDIATYPE = 73,
        //
        // Summary:
        //     used to indicate the name of a member attribute of a collection
        CHARACTERSTRING_MEMBER_ATTR_NAME = 74,
        //
        // Summary:
        //     Short names for the members above
        INTEGER = INTEGER_INTEGER,
        BOOLEAN = INTEGER_BOOLEAN,
        ENUM = INTEGER_ENUM,
        OCTET_STRING = OCTETSTRING_UNSPECIFIEDFORMAT,
        NAME = CHARACTERSTRING_NAME_NO_LANG,
        KEYWORD = CHARACTERSTRING_KEYWORD,
        URI = CHARACTERSTRING_URI,
        CHARSET = CHARACTERSTRING_CHARSET,
        NATURAL_LANGUAGE = CHARACTERSTRING_NATURAL_LANG,
        MIME_MEDIA_TYPE = CHARACTERSTRING_MIMEMEDIATYPE
    }
}
