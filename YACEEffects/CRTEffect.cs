namespace YACEEffects
{
	// the CRT screen effect; the program uses this type to find the assembly it registers for COM
	public class CRTEffect
	{
	}
}
