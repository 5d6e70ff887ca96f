/// <summary>
/// Four unsigned 32-bit fields, A through D, in one value type visible only within its assembly.
/// </summary>
internal struct SwrveABCDStruct
{
	public uint A;
	public uint B;
	public uint C;
	public uint D;
}
