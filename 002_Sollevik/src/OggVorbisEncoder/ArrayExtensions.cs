/*
 * Pads an array with default values up to a fixed length, returning the same instance when it
 * already fits and throwing when it is longer.
 */
using System;
using System.Linq;

namespace OggVorbisEncoder
{
	internal static class ArrayExtensions
	{
		public static TElement[] ToFixedLength<TElement>(this TElement[] input, int fixedLength)
		{
			if (input == null) { throw new ArgumentNullException("input"); }

			if (input.Length == fixedLength) { return input; }
			if (input.Length > fixedLength) { throw new IndexOutOfRangeException(string.Format("{0} of size [{1}] is greater than {2} of [{3}]", "input", input.Length, "fixedLength", fixedLength)); }

			var fillCount = fixedLength - input.Length;
			// For example, a three-element int array padded to 5 gets two zeros appended in a new
			// array.
			var filler = Enumerable.Range(0, fillCount).Select(s => default(TElement));

			return input.Concat(filler).ToArray();
		}
	}
}
