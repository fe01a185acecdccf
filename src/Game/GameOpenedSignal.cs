/*
 * Parameterless signal; NotificationToSignalManager dispatches it on a RequestPlayGame
 * notification.
 */
using strange.extensions.signal.impl;
namespace Game {

	public class GameOpenedSignal : Signal {}
}
