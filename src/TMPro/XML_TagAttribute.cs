/*
 * Plain data record pairing an attribute name hash with its value's type, start, decimal index,
 * length and hash.
 */
namespace TMPro
{
    public struct XML_TagAttribute
    {
        public int nameHashCode;
        public TagType valueType;
        public int valueStartIndex;
        public int valueDecimalIndex;
        public int valueLength;
        public int valueHashCode;
    }
}
