/*
 * Schedules one local reminder notification with a random message for tomorrow evening and stores
 * a date in PlayerPrefs under "ALARM_FIRE_DATE" to limit how often it is rescheduled. Register
 * does nothing while notifications are off in the saved settings. Unregister cancels the alarm and
 * clears the stored date, so the next Register schedules again.
 */
using System;
using UnityEngine;
using PriveLio;

public class MahjongAlarm
{
	public MahjongAlarm () {}
	
	static string[] notifications = 
		new string[] {"Stressful day? Relax with Mahjong. Play now!",
					"How many boards are you going to clear today? Come and play!",
					"Time to exercise the mind. Let’s play Mahjong!",
					"I miss you. Come and play!",
					"The next level is waiting. Come and play!",
					"Boring? Mahjong is a good time killer. Play now!", 
					"It's time to play Mahjong! Come and play!"};
	public static void Register ()
	{
		// Exits without scheduling when the player has turned notifications off.
		if(!DataContainer<Data.Root>.Data.gameData.record.setting.isNotificationOn) { return; }
		
		// An empty stored date means no alarm is known, so one is registered; so does a stored
		// date that no longer parses.
		string fireDateStr = PlayerPrefs.GetString("ALARM_FIRE_DATE", string.Empty);
		DateTime fireDate;
		bool needRegister = true;
		if(fireDateStr == string.Empty) {
			needRegister = true;
		}
		else if(DateTime.TryParse(fireDateStr, out fireDate)) {
			TimeSpan span = DateTime.Now - fireDate;
			// The stored value is tomorrow's date at midnight. After registering on day D it holds
			// D+1, so a new alarm is registered once two full days have passed, from D+3 at 00:00.
			needRegister = span.Days > 1;
		}
		
		if(needRegister) {
			string headLine = "MAHJONG SOLITAIRE CLASSIC";
			string messageBody;
			int rand = UnityEngine.Random.Range(0, notifications.Length);
			messageBody = notifications[rand];
			
			DateTime tomorrow = DateTime.Now.AddDays(1);
			
			// Fires at 18 hours tomorrow, keeping the current minute: a call at 14:37 schedules
			// 18:37.
			DateTime date = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 18, tomorrow.Minute, 0);
			Debug.Log("Notification Time : " + date);
			
			// The literal zeros in the format store the date at midnight instead of the fire time.
			PlayerPrefs.SetString("ALARM_FIRE_DATE", date.ToString("yyyy/MM/dd 00:00:00"));
			Alarm.Register("MahjongAlarm", headLine, messageBody, date, false);
			PlayerPrefs.Save();
		}
	}
	
	public static void Unregister ()
	{
		Alarm.Unregister("MahjongAlarm");
		PlayerPrefs.SetString("ALARM_FIRE_DATE", string.Empty);
		PlayerPrefs.Save();
	}
}
