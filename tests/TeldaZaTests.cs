/*
 * Checks how TeldaZa answers whether the hydrophone has a contact and how it estimates that
 * contact's range. Build joins the crew, dials and map in the same order as the example, placing
 * contacts by range and true bearing from the own boat at the origin. Each test then reads
 * HydrophoneHasContact, or reads GetContactEstimatedRange fifty times because the estimate carries
 * random error. xUnit creates a new class instance for each test, so the sonarman field's name,
 * health and morale changes stay within one test.
 */
using System;
using ObleZa.SilentHunter5;
using ScriptManagerWrappers;
using Xunit;

public class TeldaZaTests
{
	SapiensWrapper sonarman = new SapiensWrapper { ObjectName = "RR_HIDRO" };

	static UnitContactWrapper Contact(double range, double bearing)
	{
		double radians = bearing * Math.PI / 180.0;
		// Bearing is clockwise from north, so Contact(2000, 90) gives east 2000 and north about 0.
		return new UnitContactWrapper { east = (float)(range * Math.Sin(radians)), north = (float)(range * Math.Cos(radians)) };
	}

	// Joins TeldaZa to the game as the example does: another crewman first, then the sonarman.
	TeldaZa Build(float heading, float needle, float knots, params UnitContactWrapper[] contacts)
	{
		GameWrapper game = new GameWrapper();
		game.SapiensManager.Sapiens.Add(new SapiensWrapper { ObjectName = "RR_RADIO" });
		game.SapiensManager.Sapiens.Add(sonarman);
		MenuRootWrapper menu = new MenuRootWrapper();
		menu.GuiDials.values[GuiDialsWrapper.DialTypes.HYDROPHONE] = needle;
		menu.GuiDials.values[GuiDialsWrapper.DialTypes.SPEED] = knots / menu.GuiDials.mps_kt;
		MapControlWrapper map = new MapControlWrapper { SubmarineContact = new UnitContactWrapper { HeadingDEG = heading } };
		map.AllContacts.AddRange(contacts);
		TeldaZa teldaza = new TeldaZa(game, menu);
		teldaza.Initialize(map);
		return teldaza;
	}

	// The random error changes with each call, so each check runs over many estimates.
	static float[] Estimates(TeldaZa teldaza)
	{
		float[] estimates = new float[50];
		for (int i = 0; i < estimates.Length; i++)
		{
			estimates[i] = teldaza.GetContactEstimatedRange();
		}
		return estimates;
	}

	[Fact]
	public void StartFindsTheSonarmanByName()
	{
		Assert.True(Build(0, 90, 2, Contact(2000, 90)).GetContactEstimatedRange() > 0);
		sonarman.ObjectName = "RR_DIESEL";
		TeldaZa teldaza = Build(0, 90, 2, Contact(2000, 90));
		// With the sonarman renamed, no crewman is called RR_HIDRO, and the estimate throws
		// instead of returning a value.
		Assert.Throws<NullReferenceException>(() => teldaza.GetContactEstimatedRange());
	}

	[Theory]
	[InlineData(90, 30, 120, true)]
	[InlineData(90, 120, 120, false)]
	[InlineData(0, 80.5f, 90, true)]
	[InlineData(0, 80, 90, false)]
	[InlineData(0, 100, 90, false)]
	[InlineData(0, 5, 358, true)]
	[InlineData(0, 355, 8, false)]
	[InlineData(0, 15, 8, true)]
	[InlineData(0, 12, 10, true)]
	[InlineData(0, 10, 12, true)]
	public void ContactCheckUsesAStrictWindowAroundTheNeedle(float heading, float needle, float bearing, bool expected)
	{
		// The first contact sits 140 degrees away at 6000 m, so only the second one can fall under
		// the needle; with heading 90 and needle 30 the needle points to true bearing 120.
		TeldaZa teldaza = Build(heading, needle, 2, Contact(6000, bearing + 140), Contact(2000, bearing));
		// Offsets of 9.5 degrees pass and offsets of exactly 10 fail, so the window is strictly
		// under 10 degrees; 5 against 358 shows it wraps across north.
		Assert.Equal(expected, teldaza.HydrophoneHasContact());
		Assert.Equal(expected, teldaza.GetContactEstimatedRange() > 0);
	}

	[Fact]
	public void ContactsBeyondRangeOrDestroyedAreIgnored()
	{
		UnitContactWrapper wreck = Contact(2000, 90);
		wreck.IsDestroyed = true;
		// A destroyed contact and one at 10100 m give no contact, and in the second build neither
		// pulls the estimate away from 2000.
		Assert.False(Build(0, 90, 2, wreck, Contact(10100, 90)).HydrophoneHasContact());
		Assert.All(Estimates(Build(0, 90, 2, Contact(2000, 90), wreck, Contact(10100, 90))), e => Assert.InRange(e, 1500, 2500));
	}

	[Theory]
	[InlineData(true, false, 2, 90)]
	[InlineData(false, true, 2, 90)]
	[InlineData(false, false, 5.5f, 90)]
	[InlineData(false, false, 2, 200)]
	public void EstimateRefuses(bool dead, bool wounded, float knots, float needle)
	{
		sonarman.isdead = dead;
		sonarman.iswounded = wounded;
		// Each row expects -1: a dead sonarman, a wounded one, 5.5 knots, or a needle 110 degrees
		// off the contact.
		Assert.Equal(-1, Build(0, needle, knots, Contact(2000, 90)).GetContactEstimatedRange());
	}

	[Fact]
	public void EstimateStaysWithinItsErrorsAndIsRounded()
	{
		sonarman.morale = 0.6f;
		Assert.All(Estimates(Build(0, 90, 2, Contact(2000, 90))), e =>
		{
			// At 0.6 morale, a 2000 m contact stays between 1600 and 2700.
			Assert.InRange(e, 1600, 2700);
			Assert.Equal(0, e % 50);
		});
	}

	[Fact]
	public void EstimateRoundsTo50UpTo2500AndTo100Above()
	{
		float[] estimates = Estimates(Build(0, 90, 2, Contact(2400, 90)));
		// Estimates at or below 2500 are multiples of 50 and those above are multiples of 100; the
		// two Contains checks need fifty draws to land on both sides.
		Assert.All(estimates, e => Assert.Equal(0, e % (e > 2500 ? 100 : 50)));
		Assert.Contains(estimates, e => e % 100 != 0);
		Assert.Contains(estimates, e => e > 2500);
	}

	[Fact]
	public void EstimateAveragesTheContactsUnderTheNeedle()
	{
		// Contacts at 1000 and 3000 m on one bearing average to 2000.
		Assert.All(Estimates(Build(0, 90, 2, Contact(1000, 90), Contact(3000, 90))), e => Assert.InRange(e, 1500, 2500));
	}

	[Fact]
	public void BearingErrorUsesTheContactUnderTheNeedle()
	{
		// The contact at 200 degrees lies outside the needle's window, so it must not change the
		// error around 2000 m.
		Assert.All(Estimates(Build(0, 90, 2, Contact(2000, 90), Contact(3000, 200))), e => Assert.InRange(e, 1500, 2500));
	}
}
