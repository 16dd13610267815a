namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Источник поступления пачки
    /// </summary>
    public enum PackSourceTypeDTO
    {
        PortalClient = 1
    }
}
