/*
 * Turns raw string readings for three voltages, three voltage pairs and four circuits, A to D,
 * into display strings with units, and puts a dash in place of any missing reading. All values are
 * fixed in the constructor and exposed read-only. Nothing is parsed or checked as a number, so
 * whatever text the caller passes is shown with its unit appended.
 */
namespace DDTool.Domain.MonitoringDevice.KM;

public class KmMonitoringMeasurements
{
	/// <summary>
	/// Placeholder for readings passed as null; only null triggers it, so any other text still gets
	/// a unit.
	/// </summary>
	private static readonly string noValue = "-";

	public string V1 { get; }
	public string V2 { get; }
	public string V3 { get; }
	public string V1V2 { get; }
	public string V1V3 { get; }
	public string V2V3 { get; }

	public string I1CircuitA { get; }
	public string I2CircuitA { get; }
	public string I3CircuitA { get; }
	public string ActivePowerCircuitA { get; }
	public string PowerFactorCircuitA { get; }

	public string I1CircuitB { get; }
	public string I2CircuitB { get; }
	public string I3CircuitB { get; }
	public string ActivePowerCircuitB { get; }
	public string PowerFactorCircuitB { get; }

	public string I1CircuitC { get; }
	public string I2CircuitC { get; }
	public string I3CircuitC { get; }
	public string ActivePowerCircuitC { get; }
	public string PowerFactorCircuitC { get; }

	public string I1CircuitD { get; }
	public string I2CircuitD { get; }
	public string I3CircuitD { get; }
	public string ActivePowerCircuitD { get; }
	public string PowerFactorCircuitD { get; }

	/// <summary>
	/// Arguments must follow the property order: six voltages, then five values for each of
	/// circuits A, B, C and D. All are strings, so a swapped pair still compiles and shows under
	/// the wrong label.
	/// </summary>
	public KmMonitoringMeasurements(
		string v1, string v2, string v3, string v1v2, string v1v3, string v2v3,
		string i1CircuitA, string i2CircuitA, string i3CircuitA, string activePowerCircuitA, string powerFactorCircuitA,
		string i1CircuitB, string i2CircuitB, string i3CircuitB, string activePowerCircuitB, string powerFactorCircuitB,
		string i1CircuitC, string i2CircuitC, string i3CircuitC, string activePowerCircuitC, string powerFactorCircuitC,
		string i1CircuitD, string i2CircuitD, string i3CircuitD, string activePowerCircuitD, string powerFactorCircuitD)
	{
		// Voltages get " V", so "230.5" becomes "230.5 V" and null becomes "-".
		V1 = v1 == null ? noValue : $"{v1} V";
		V2 = v2 == null ? noValue : $"{v2} V";
		V3 = v3 == null ? noValue : $"{v3} V";
		V1V2 = v1v2 == null ? noValue : $"{v1v2} V";
		V1V3 = v1v3 == null ? noValue : $"{v1v3} V";
		V2V3 = v2v3 == null ? noValue : $"{v2v3} V";
		// Currents get " A"; each circuit block runs three currents, then active power, then power
		// factor.
		I1CircuitA = i1CircuitA == null ? noValue : $"{i1CircuitA} A";
		I2CircuitA = i2CircuitA == null ? noValue : $"{i2CircuitA} A";
		I3CircuitA = i3CircuitA == null ? noValue : $"{i3CircuitA} A";
		// Active power gets " kW", so "1.2" becomes "1.2 kW".
		ActivePowerCircuitA = activePowerCircuitA == null ? noValue : $"{activePowerCircuitA} kW";
		// Power factor has no unit, so ?? passes it through unchanged and replaces only null with
		// the dash.
		PowerFactorCircuitA = powerFactorCircuitA ?? noValue;
		I1CircuitB = i1CircuitB == null ? noValue : $"{i1CircuitB} A";
		I2CircuitB = i2CircuitB == null ? noValue : $"{i2CircuitB} A";
		I3CircuitB = i3CircuitB == null ? noValue : $"{i3CircuitB} A";
		ActivePowerCircuitB = activePowerCircuitB == null ? noValue : $"{activePowerCircuitB} kW";
		PowerFactorCircuitB = powerFactorCircuitB ?? noValue;
		I1CircuitC = i1CircuitC == null ? noValue : $"{i1CircuitC} A";
		I2CircuitC = i2CircuitC == null ? noValue : $"{i2CircuitC} A";
		I3CircuitC = i3CircuitC == null ? noValue : $"{i3CircuitC} A";
		ActivePowerCircuitC = activePowerCircuitC == null ? noValue : $"{activePowerCircuitC} kW";
		PowerFactorCircuitC = powerFactorCircuitC ?? noValue;
		I1CircuitD = i1CircuitD == null ? noValue : $"{i1CircuitD} A";
		I2CircuitD = i2CircuitD == null ? noValue : $"{i2CircuitD} A";
		I3CircuitD = i3CircuitD == null ? noValue : $"{i3CircuitD} A";
		ActivePowerCircuitD = activePowerCircuitD == null ? noValue : $"{activePowerCircuitD} kW";
		PowerFactorCircuitD = powerFactorCircuitD ?? noValue;
	}
}
