// Namespaces that the files import and that hold no type of this assembly.
namespace VELLABEX.Domain.Base.DTO { }
namespace VELLABEX.Domain.Base.DAL { }
namespace VELLABEX.Domain.Base.BLL { }
namespace VELLABEX.Domain.DTO { }
namespace VELLABEX.Domain.BLL { }
namespace VELLABEX.Domain.DAL { }
namespace VELLABEX.Domain.Validations { }
namespace VELLABEX.Domain.PU6.BLL.PU6.Interfaces { }
namespace VELLABEX.Domain.PU6.BLL.PU6ToLSZL.Matching { }
namespace VELLABEX.Domain.PU6.DAL.DAS { }
namespace VELLABEX.Domain.PU6.DAL.DBLocator { }
