// Namespaces that files import but whose types no file uses; they only have to exist.
namespace Shared { }
