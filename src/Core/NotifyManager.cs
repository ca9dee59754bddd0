/*
 * Runs a static event hub: listeners are combined into one multicast delegate per event type, and
 * RaiseEvent passes its arguments to all of them.
 */
using System;
using System.Collections.Generic;

namespace Core.MVC
{
	public enum EventTypes
	{
		GoldUpdate,
		ChangeSceneBegin,
		ShowGameResult,
		MilitaryUpgrade,
		DiamondChange,
		MilitaryUpgradeSucceed,
	}

	public delegate void EventHandler(params object[] args);

	public static class NotifyManager
	{
		private static Dictionary<EventTypes, EventHandler> handlers = new Dictionary<EventTypes, EventHandler>();

		public static void AddEventListener(EventTypes type, EventHandler handler)
		{
			EventHandler old;
			handlers.TryGetValue(type, out old);
			// For a first listener, old is null and null + handler yields handler alone; adding
			// the same handler twice makes it run twice.
			handlers[type] = old + handler;
		}

		public static void RaiseEvent(EventTypes type, params object[] args)
		{
			EventHandler handler;
			if (handlers.TryGetValue(type, out handler))
			{
				handler(args);
			}
		}
	}
}
