// Stand-in for MonoMod.RuntimeDetour, which no registry here serves: the module imports the namespace and calls nothing in it.
namespace MonoMod.RuntimeDetour {
}
