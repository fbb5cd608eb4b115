// Stand-in for JsonFx: the model files import JsonFx.Serialization and use nothing from it. A namespace
// with no type is not written into the assembly, so it holds one internal type to exist for them.
namespace JsonFx.Serialization
{
	internal static class JsonFxNamespace
	{
	}
}
