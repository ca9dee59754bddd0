/// <summary>
/// The game's side of the device's payment SDK: its answer goes to Msg.MsgDictionary.onCallBack,
/// "0" meaning paid.
/// </summary>
public class CallDeviceAPI
{
	private static CallDeviceAPI instance;

	public static CallDeviceAPI GetInStance()
	{
		if (instance == null)
		{
			instance = new CallDeviceAPI();
		}
		return instance;
	}

	public void PayMoney(string payCode, string price, int amount)
	{
		DevicePaySdk.Pay(payCode, price, amount, result => Msg.MsgDictionary.onCallBack(result));
	}

	/// <summary>
	/// 开发平台数据统计
	/// </summary>
	public void PayStat(int money, int amount)
	{
		DevicePaySdk.Stat(money, amount);
	}
}

namespace Msg
{
	public static class MsgDictionary
	{
		public static System.Action<string> onCallBack;
	}
}
