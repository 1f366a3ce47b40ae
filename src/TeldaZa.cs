using System;
using System.Diagnostics;
using ScriptManagerWrappers;

namespace ObleZa.SilentHunter5
{
	public class TeldaZa
	{
		GameWrapper Game;
		MenuRootWrapper Menu;
		
		const float maxhydrophonerange = 10000.0f;
		const float bandwidth = 10.0f;
		const int randomerrorvalue = 25;
		const float bearingerror = 0.35f;
		const float moraleerror = 0.15f;
		const float maxhydrospeedforestimatingrange = 5.0f;
		SapiensWrapper sonarman;

		MapControlWrapper PageDefaultHud_MapGroup_Mapcontrol;
		UnitContactWrapper sub;
		
		float numberofdistances;
		float needlebearing;
		float contactbearing;
		float needlecontactbearing;
		float rangetocontact;
		float subheading;
		
		/// <summary>
		/// The seed keeps the low, fast-changing bits of the tick count.
		/// </summary>
		Random rndnumgen = new Random((int)DateTime.Now.Ticks);

		float estimatedrange = -1;
		
		public TeldaZa(GameWrapper gamepassed, MenuRootWrapper menupassed)
		{
			Menu = menupassed;
			Game = gamepassed;
		}
		
		public void Initialize(MapControlWrapper pdh_mapcontrol_passed)
		{
			Trace.WriteLine("TeldaZa: Initialize");
			
			PageDefaultHud_MapGroup_Mapcontrol = pdh_mapcontrol_passed;
			
			foreach(SapiensWrapper sapwrap in Game.SapiensManager.Sapiens)
			{
				if (sapwrap.ObjectName == "RR_HIDRO")
				{
					sonarman = sapwrap;
					Trace.WriteLine("TeldaZa: Sonarman set");
					break;
				}
			}
		}
		
		/// <summary>
		/// Returns true as soon as any live contact within 10000 m lies within the needle's window.
		/// The order of AllContacts decides nothing beyond that.
		/// </summary>
		public bool HydrophoneHasContact()
		{
			needlebearing = Menu.GuiDials.GetValue(GuiDialsWrapper.DialTypes.HYDROPHONE);
			
			// Needle readings of 10 degrees or less are shifted up by 360, and contact bearings more
			// than 180 degrees below the needle are shifted the same way. This keeps the plus or minus
			// 10 degree window from splitting across 0/360. For example, a needle at 5 becomes 365, and
			// a contact at 3 becomes 363 with window 353 to 373, so it matches.
			if (needlebearing <= bandwidth)
			{
				needlebearing += 360.0f;
			}

			sub = PageDefaultHud_MapGroup_Mapcontrol.SubmarineContact;
			
			if (sub == null)
			{
				return false;
			}
			
			subheading = sub.HeadingDEG;
			
			foreach(UnitContactWrapper uc in PageDefaultHud_MapGroup_Mapcontrol.AllContacts)
			{
				rangetocontact = sub.RangeToContact(uc);
				if (rangetocontact <= maxhydrophonerange && !uc.IsDestroyed)
				{
					// This is the bearing relative to the bow. The two loops below fold it into 0
					// to 360 because the hydrophone dial reads relative bearings.
					contactbearing = sub.HeadingDEGToContact(uc) - subheading;

					while (contactbearing > 360.0f)
					{
						contactbearing -= 360.0f;
					}
					while (contactbearing < 0.0f)
					{
						contactbearing += 360.0f;
					}

					// Contact bearings more than 180 degrees below the needle are shifted up by 360,
					// so both sides of the comparison use one frame.
					if (contactbearing < needlebearing - 180.0f)
					{
						contactbearing += 360.0f;
					}
					
					float hydrophonebearingpluserrormargin = contactbearing + bandwidth;
					float hydrophonebearingminuserrormargin = contactbearing - bandwidth;

					// Both bounds are strict, so a contact exactly 10 degrees off the needle is
					// not counted.
					if (hydrophonebearingpluserrormargin > needlebearing && needlebearing > hydrophonebearingminuserrormargin)
					{
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns -1 when the sonarman is dead or wounded, when the boat is above 5 knots, when
		/// nothing is under the needle, or when an exception occurs. Otherwise it returns a rounded
		/// range in metres.
		/// </summary>
		public float GetContactEstimatedRange()
		{
			estimatedrange = -1.0f;

			// Initialize must have found the sonarman first, or this call throws before the try
			// block.
			if (sonarman.GetIsDead())
			{
				Trace.WriteLine("TeldaZa: Sonarman is dead. Cannot get contact's estimated range");
				return estimatedrange;	
			}

			if (sonarman.GetIsWounded())
			{
				Trace.WriteLine("TeldaZa: Sonarman is wounded. Cannot get contact's estimated range");
				return estimatedrange;
			}

			// The dial value is converted by mps_kt before it is compared with the 5 knot limit.
			if (Menu.GuiDials.GetValue(GuiDialsWrapper.DialTypes.SPEED) * Menu.GuiDials.mps_kt > maxhydrospeedforestimatingrange)
			{
				Trace.WriteLine("TeldaZa: Current speed is too fast to try and estimate contact range");
				return estimatedrange;
			}
			
			// This also refreshes sub and the bearing fields that are read again below.
			if (!HydrophoneHasContact())
			{
				Trace.WriteLine("TeldaZa: No hydrophone contact");
				return estimatedrange;
			}
						
			sub = PageDefaultHud_MapGroup_Mapcontrol.SubmarineContact;
			
			subheading = sub.HeadingDEG;
			
			needlebearing = Menu.GuiDials.GetValue(GuiDialsWrapper.DialTypes.HYDROPHONE);
			
			numberofdistances = 0.0f;	

			if (sub == null)
			{
				Trace.WriteLine("TeldaZa: sub is null");
				
				return estimatedrange;
			}			
			
			try
			{
				foreach(UnitContactWrapper uc in PageDefaultHud_MapGroup_Mapcontrol.AllContacts)
				{				
					if (!uc.IsDestroyed) 
					{
						// The needle is reread from the dial above, so it must be shifted again to
						// match the shifted contact bearings.
						if (needlebearing <= bandwidth)
						{
							needlebearing += 360.0f;
						}
						
						rangetocontact = sub.RangeToContact(uc);
						
						if (rangetocontact <= maxhydrophonerange)
						{
							contactbearing = sub.HeadingDEGToContact(uc) - subheading;
							
							while (contactbearing > 360.0f)
							{
								contactbearing -= 360.0f;
							}
							while (contactbearing < 0.0f)
							{
								contactbearing += 360.0f;
							}
		
							if (contactbearing < needlebearing - 180.0f)
							{
								contactbearing += 360.0f;
							}
							
							float hydrophonebearingpluserrormargin = contactbearing + bandwidth;
							float hydrophonebearingminuserrormargin = contactbearing - bandwidth;
		
							if ((hydrophonebearingpluserrormargin > needlebearing) && (needlebearing > hydrophonebearingminuserrormargin))
							{
								numberofdistances += 1.0f;
								estimatedrange += rangetocontact;
								needlecontactbearing = contactbearing;
							}
						}
					}
				}					
				if (numberofdistances > 0.0f)
				{
					//Take average range of all contacts within bandwidth; the sum started at the -1 that refusals return
					estimatedrange = (estimatedrange + 1.0f) / numberofdistances;
					
					//Now make hydrophone estimated range less accurate the further the bearing is from the exact bearing
					estimatedrange += Math.Abs(needlebearing - needlecontactbearing) / bandwidth * (estimatedrange * bearingerror);
					
					//Now add or subtract a % up to <randomerrorvalue>
					// Next has an exclusive upper bound, hence the + 1: the random error spans -25% to +25%.
					estimatedrange += rndnumgen.Next(0 - randomerrorvalue, randomerrorvalue + 1) / 100.0f * estimatedrange;
					
					// Morale affects estimated range
					// Morale at 60% adds 0.4 × 0.15 = 6%.
					estimatedrange += (1.0f - sonarman.GetMoralePercent()) * (estimatedrange * moraleerror);
					
					//Now round to nearest 50 or 100 meters.
					//If the range is 2500 m or less then round to 50.  If more then round to 100.
					
					Trace.WriteLine("TeldaZa: Estimated range before round to nearest 50/100m is " + estimatedrange.ToString("F0") + "m");

					float nearestfactor = 50.0f;
					
					// The square root exceeds 50 exactly when the range exceeds 2500 m, which is
					// the threshold named in the comment above.
					if (Math.Sqrt(estimatedrange) > 50)
					{
						Trace.WriteLine("TeldaZa: estimated range will be to nearest 100m");
						nearestfactor = 100.0f;
					}
					else
					{
						Trace.WriteLine("TeldaZa: estimated range will be to nearest 50m");
					}
					
					estimatedrange = (float)(Math.Round(estimatedrange / nearestfactor) * nearestfactor);
					
					Trace.WriteLine("TeldaZa: Estimated range is " + estimatedrange.ToString("F0") + "m");
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("TeldaZa.GetContactEstimatedRange: Exception occurred: " + e);
				
				return -1.0f;
			}
			
			return estimatedrange;
		}
		
		public void Destroy()
		{
			Trace.WriteLine("TeldaZa destroyed");
		}
	}
}
