using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Tests
{
	/// <summary>
	/// A small pumping main in US units, the model of example/PumpStation.hmf: reservoir R-1, a pump
	/// PMP-1 with a curve, junction J-1, surge tank ST-1, junction J-2, valve V-1 and reservoir R-2,
	/// joined by pipes P-1 to P-6.
	/// </summary>
	public static class SampleModel
	{
		public const int RESERVOIR = 5, SURGE_TANK = 20, PUMP_WITH_CURVE = 14, VALVE_WITH_LINEAR_AREA_CHANGE = 17, JUNCTION = 1;

		public static ModelFileWriter PumpStation(int unitSystem = 0, float waveSpeed = 3500f, float p4WaveSpeed = 3500f)
		{
			ModelFileWriter file = new ModelFileWriter();

			file.Begin(1).String(16, "Pump station")          // model settings
				.Float(21, waveSpeed)                      // wave speed
				.Float(19, 1f)                             // specific gravity
				.Float(14, 1.217e-5f)                      // kinematic viscosity
				.Int(20, 0).Int(18, 20)                    // run for 20 s
				.Float(27, -14.2f)                         // vapour pressure
				.Int(25, 0)                                // report at every time step
				.Int(56, 1).Int(55, 40).Double(54, 0.001)  // steady state: Hazen-Williams, 40 trials
				.String(52, "1 0 0 0 ? 1")                 // no user time step
				.Begin(30).String(1, "P-2:J-1").End()       // report point on P-2 at J-1
				.Begin(31).Int(1, 5).Int(1, 10).End()       // report times
				.Begin(32).Begin(1).String(2, "Main line").String(3, "P-2").String(3, "P-3").String(3, "P-4").End().End()
				.End();

			file.Begin(6)                                   // flex units
				.Begin(1).Int(1, 13).Int(2, 1).Int(3, 2).End()   // friction coefficient in Hazen-Williams C
				.Int(2, unitSystem).End();

			file.Begin(4).Table(1, 0f, 1.3f, 1f, 1f, 1.4f, 0.55f).End();

			file.Begin(2)
				.Node(RESERVOIR, 1, "R-1", 0, 0, 50f, p => p.Float(Keywords.WATER_LEVEL, 60f))
				.Node(PUMP_WITH_CURVE, 2, "PMP-1", 30, 0, 50f, p => p.Float(Keywords.NOMINAL_FLOW, 2f).Float(Keywords.NOMINAL_HEAD, 120f)
					.Int(Keywords.PUMP_CURVE_ID, 1).String(Keywords.PMP_OUTPUT_PIPE_LABEL, "P-1"))
				.Node(JUNCTION, 3, "J-1", 1030, 0, 55f, p => p.Float(Keywords.INITIAL_FLOW, 0f).Begin(9).Int(1, 1).End())
				.Node(SURGE_TANK, 4, "ST-1", 1530, 0, 60f, p => p.Float(Keywords.SURGE_TANK_DIAMETER, 10f).Float(Keywords.INITIAL_WATER_ELEVATION, 176f)
					.Float(Keywords.SRG_ELEV_TOP_TANK, 200f).Float(12, 2f).Int(Keywords.HAS_CHECK_VALVE, 0))
				.Node(JUNCTION, 5, "J-2", 3530, 0, 40f)
				.Node(VALVE_WITH_LINEAR_AREA_CHANGE, 6, "V-1", 3630, 0, 40f, p => p.Float(39, 5f).Float(11, 12f).Float(33, 0.8f).Bool(102, true).String(31, "P-5"))
				.Node(RESERVOIR, 7, "R-2", 3680, 0, 100f, p => p.Float(Keywords.WATER_LEVEL, 150f))
				.End();

			file.Begin(3)
				.Pipe(1, "P-1", "R-1", "PMP-1", 30f, 24f, 3000f, 2f, 60f, 59.9f, colourData: true)
				.Pipe(2, "P-2", "PMP-1", "J-1", 1000f, 18f, 3500f, 2f, 180f, 177f)
				.Pipe(3, "P-3", "J-1", "ST-1", 500f, 18f, 3500f, 2f, 177f, 176f)
				.Pipe(4, "P-4", "ST-1", "J-2", 2000f, 18f, p4WaveSpeed, 2f, 176f, 163f)
				.Pipe(5, "P-5", "J-2", "V-1", 100f, 12f, 4000f, 2f, 163f, 162f)
				.Pipe(6, "P-6", "V-1", "R-2", 50f, 12f, 4000f, 2f, 152f, 150f)
				.End();

			return file;
		}
	}
}
