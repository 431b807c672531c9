/*
 * Hash tag output styles, numbered 0 to 2: compact, BB code and HTML.
 */
namespace RalleLia.HashTags
{
	public enum HashTagFormat
	{
		COMPACT,
		BB_CODE,
		HTML_CODE
	}
}
