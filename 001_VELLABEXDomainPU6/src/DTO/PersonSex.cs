namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Пол физ. лица
    /// </summary>
    public enum PersonSex
    {
        Female = 0,
        Male = 1
    }

}
