// Stand-in for the device's payment SDK. There is no payment service here: every payment is answered
// unpaid ("1"), unless a test's own call sets answerPaid. The statistics call is kept in lastStat.
using System;

public static class DevicePaySdk
{
	public static bool answerPaid;
	public static string lastStat;

	public static void Pay(string payCode, string price, int amount, Action<string> answer)
	{
		answer(answerPaid ? "0" : "1");
	}

	public static void Stat(int money, int amount)
	{
		lastStat = money + ";" + amount;
	}
}
