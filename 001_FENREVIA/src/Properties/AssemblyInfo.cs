using System.Runtime.CompilerServices;

// the tests drive the engine's internal managers (InputManager, Keyboard, components...) directly
[assembly: InternalsVisibleTo("Tests")]
