// Stands in for the device runtime's high-level engine namespaces: the game names them in using
// lines but calls nothing in them, so each holds only a placeholder that makes it exist.
namespace Sce.PlayStation.HighLevel.GameEngine2D { static class Placeholder { } }
namespace Sce.PlayStation.HighLevel.GameEngine2D.Base { static class Placeholder { } }
