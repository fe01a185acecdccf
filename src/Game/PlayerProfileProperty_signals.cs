using strange.extensions.signal.impl;
// Properties always map to a key of type string.
namespace Game {

	/// <summary>
	/// The result arrives in the wrapper, which callers reuse across dispatches, so copy Value
	/// before the next request.
	/// </summary>
	public class GetPlayerPropertySignal : Signal<string, ResultWrapper<string>> { }

	/// <summary>
	/// Writes the int value under the key; listeners learn of changes through
	/// PlayerPropertyUpdatedSignal.
	/// </summary>
	public class SetIntPlayerPropertySignal : Signal<string, int> { }

	/// <summary>
	/// Same wrapper pattern as GetPlayerPropertySignal, with the value as an int.
	/// </summary>
	public class GetIntPlayerPropertySignal : Signal<string, ResultWrapper<int>> { }

	/// <summary>
	/// Carries only the key, so the step size is left to the handler.
	/// </summary>
	public class IncrementPlayerPropertySignal : Signal<string> {}

	/// <summary>
	/// Carries the changed key; listeners compare it with their own key and ignore the rest.
	/// </summary>
	public class PlayerPropertyUpdatedSignal : Signal<string> {}
}
