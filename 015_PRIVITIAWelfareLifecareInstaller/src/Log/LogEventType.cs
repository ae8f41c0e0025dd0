namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
	public enum LogEventType
	{
		Verbose = 1, Information = 2, Start = 4, Stop = 8, Warning = 16, Error = 32, Critical = 64, Debug = 128,
		All = Verbose | Information | Start | Stop | Warning | Error | Critical | Debug
	}

    public enum BusinessLogSubSystem { Ec, EcProvider, Fc, Kir, Iam, Deviation, ElderlyCare }
}
