using strange.extensions.mediation.impl;

namespace Game {
    /// <summary>The place of an ad; no ad is shown in this build.</summary>
    public class AdView : View {
    }

    /// <summary>Mediates the ad view; it has nothing to pass on.</summary>
    public class AdMediator : Mediator {
    }
}
