namespace PRIVITIA.Welfare.Common.Installers
{
    public enum InstallationState
    {
        /// <summary>The installation or a certain name for the components has not been provided.</summary>
        NotSupported,
        /// <summary>The step has not been run.</summary>
        NotExecuted,
        /// <summary>The step is running.</summary>
        Running,
        /// <summary>The step was a success and there is no additional information available.</summary>
        Success,
        /// <summary>The step was a success and there is some additional information available.</summary>
        SuccessWithInfo,
        /// <summary>The step has run to its end.</summary>
        Completed,
        /// <summary>The step was a failure.</summary>
        Failure
    }
}
