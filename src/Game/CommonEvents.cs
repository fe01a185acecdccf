/*
 * Holds shared event names as strings; the private constructor keeps it from being instantiated.
 */
using Common.Fsm;

namespace Game {

public class CommonEvents {

	private CommonEvents() {

	}

	public static readonly string FINISHED = "Finished";
	public static readonly string YES = "Yes";
	public static readonly string NO = "No";
}

}
