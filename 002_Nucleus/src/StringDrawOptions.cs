namespace Nucleus
{
	public struct StringDrawOptions {
	
		/// <summary>
		/// A new value is returned on each access, so changing it cannot alter the default that
		/// other callers get.
		/// </summary>
		public static StringDrawOptions Default {
			get { return new StringDrawOptions(1, 1); }
		}

        /// <summary>
        /// Increases or decreases the amount of space present between lines when drawing text.  Default is 1.
        /// </summary>
		public float LineSpacingFactor;

        /// <summary>
        /// Increases or decreases the amount of space present between characters when drawing text.  Default is 1.
        /// </summary>
		public float LetterSpacingFactor;
		/// <summary>
		/// Both factors scale spacing relative to normal, so 1 leaves spacing unchanged.
		/// </summary>
		public StringDrawOptions(float lineSpacingFactor, float letterSpacingFactor) {
			LineSpacingFactor = lineSpacingFactor;
			LetterSpacingFactor = letterSpacingFactor;
		}
	
	}
	
}
