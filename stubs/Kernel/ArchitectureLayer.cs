// Stand-in for the host frame's kernel (ArchitectureLayer): the project's code runs against it; later issues extend it.
namespace ArchitectureLayer.Architecture
{
}
