/*
 * Tags for each kind of node in the SimpleJSON binary form, numbered from 1.
 */
namespace HCP.SimpleJSON
{
    public enum JSONBinaryTag
    {
        Array = 1,
        Class,
        Value,
        IntValue,
        DoubleValue,
        BoolValue,
        FloatValue
    }
}
