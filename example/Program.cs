// Plays the game's part: builds the crew, dials and contacts from the arguments, then calls TeldaZa.
// Usage: <own heading> <needle> <speed in knots> [<range m>@<true bearing> ...]
using System;
using System.Diagnostics;
using System.Globalization;
using ObleZa.SilentHunter5;
using ScriptManagerWrappers;

class Program
{
	static float Number(string text)
	{
		// InvariantCulture makes "2.5" parse the same on every locale; text that is not a number
		// throws FormatException.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static void Main(string[] args)
	{
		GameWrapper game = new GameWrapper();
		// TeldaZa finds the sonarman by this name; without him the range estimate throws.
		game.SapiensManager.Sapiens.Add(new SapiensWrapper { ObjectName = "RR_HIDRO" });

		MenuRootWrapper menu = new MenuRootWrapper();
		menu.GuiDials.values[GuiDialsWrapper.DialTypes.HYDROPHONE] = Number(args[1]);
		// The dial holds metres per second, so knots are divided by mps_kt: 2 knots gives about
		// 1.03.
		menu.GuiDials.values[GuiDialsWrapper.DialTypes.SPEED] = Number(args[2]) / menu.GuiDials.mps_kt;

		MapControlWrapper map = new MapControlWrapper();
		// Own boat stays at east 0, north 0, so each contact's position is also its offset from
		// own boat.
		map.SubmarineContact = new UnitContactWrapper { HeadingDEG = Number(args[0]) };
		for (int i = 3; i < args.Length; i++)
		{
			// An argument such as "2000@90" means range 2000 m at true bearing 90; one without '@'
			// throws.
			string[] parts = args[i].Split('@');
			double range = Number(parts[0]);
			double bearing = Number(parts[1]) * Math.PI / 180.0;
			// Bearing is clockwise from north, so east uses sine and north uses cosine: 2000@90
			// gives east 2000, north about 0.
			map.AllContacts.Add(new UnitContactWrapper { east = (float)(range * Math.Sin(bearing)), north = (float)(range * Math.Cos(bearing)) });
		}

		Trace.Listeners.Add(new ConsoleTraceListener());

		TeldaZa teldaza = new TeldaZa(game, menu);
		// Initialize takes the map and must run before either query.
		teldaza.Initialize(map);
		Console.WriteLine("contact: " + teldaza.HydrophoneHasContact());
		Console.WriteLine("estimated range: " + teldaza.GetContactEstimatedRange());
		teldaza.Destroy();
	}
}
