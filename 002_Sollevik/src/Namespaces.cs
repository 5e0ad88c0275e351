// Namespaces that files import but whose types no file uses; they only have to exist.
namespace Shared { }
// Add-ons that hub files import without using anything from them.
namespace Mirror { }
namespace UIWidgets { }
