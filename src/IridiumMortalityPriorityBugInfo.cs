/*
 * Holds an imei, ctn, bug type and mortality flag given at construction.
 */
namespace Zennetia.Tdc;

public class IridiumMortalityPriorityBugInfo
{
	string imei;
	string ctn;
	int bugType;
	bool previousMortalityFlag;

	public IridiumMortalityPriorityBugInfo(string imei, string ctn, int bugType, bool previousMortalityFlag)
	{
		this.imei = imei;
		this.ctn = ctn;
		this.bugType = bugType;
		this.previousMortalityFlag = previousMortalityFlag;
	}

	public string Imei
	{
		get => imei;
	}

	public string Ctn
	{
		get => ctn;
	}

	public int BugType
	{
		get => bugType;
	}

	public bool PreviousMortalityFlag
	{
		get => previousMortalityFlag;
		// The flag is the only value changeable after construction; the others stay as
		// constructed.
		set => previousMortalityFlag = value;
	}
}
