namespace DDTool.Domain.MonitoringDevice.K6CM
{
    public enum K6cmISFeaturesIndexes
    {
        /// <summary>Present Value of InsRestance<summary>
        IS_InsResPV = 7,
        /// <summary>Minimum Value of InsRestance<summary>
        IS_InsResMin = 8,
        /// <summary>Maximum Value of InsRestance<summary>
        IS_InsResMax = 9,
        /// <summary>Present Value of I0r<summary>
        IS_I0rPV = 11,
        /// <summary>Minimum Value of I0r<summary>
        IS_I0rMin = 12,
        /// <summary>Maximum Value of I0r<summary>
        IS_I0rMax = 13,
        /// <summary>Present Value of I0c<summary>
        IS_I0cPV = 15,
    }
}
