/*
 * Enumerates three ways to place a line: centered, inner or outer.
 */
using UnityEngine;

namespace BMCommon
{
    public enum LineOffset
    {
        Centered,
		Inner,
		Outer,
    }
}
