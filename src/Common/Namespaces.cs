// Namespaces the game's files import that supply no types.
namespace Common.Debug { }
namespace Common.Log { }
namespace Common.Pooling { }
namespace Common.Localization { }
namespace Common.Input { }
namespace Common.Bt { }
namespace Game.Util { }
namespace Game.Rewarded { }
namespace Game.Achievements { }
namespace Game.Facebook { }
namespace Game.UI.Menu { }
namespace Tweaker.Core { }
namespace JalnoRix.AStar.Service { }
