// Namespaces that the files import and that hold no type of this assembly.
namespace VELLABEX.Domain.Base.DAL { }
namespace VELLABEX.Domain.Base.BLL { }
namespace VELLABEX.Nabivalka.PU6.DAL.DTO { }
namespace VELLABEX.Nabivalka.PU6.LIB { }
namespace Common.Paths { }
