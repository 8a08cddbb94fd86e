// GameRunnerManager and MoveTile import this namespace; nothing in it is used.
namespace GameCommons {}
