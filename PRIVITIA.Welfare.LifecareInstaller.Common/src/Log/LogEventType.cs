namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
	public enum LogEventType
	{
		// A Log writes the entries at or above its level: Debug lies below Verbose, All below every type.
		Verbose = 1, Information = 2, Start = 4, Stop = 8, Warning = 16, Error = 32, Critical = 64, Debug = 0,
		All = -1
	}

    public enum BusinessLogSubSystem { Ec, EcProvider, Fc, Kir, Iam, Deviation, ElderlyCare }
}
