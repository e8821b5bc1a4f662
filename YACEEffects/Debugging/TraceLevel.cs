namespace YACEEffects.Debugging
{
	// the level characters of a trace message (TraceData.Level)
	public enum TraceLevel : sbyte
	{
		Debug = (sbyte)'D',
		Verbose = (sbyte)'V',
		Info = (sbyte)'I',
		Warning = (sbyte)'W',
		Error = (sbyte)'E'
	}
}
