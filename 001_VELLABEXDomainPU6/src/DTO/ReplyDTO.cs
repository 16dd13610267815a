/*
 * Row change kinds and reply statuses.
 */
namespace VELLABEX.Domain.PU6.DTO
{
    public enum RowTypeEnum
    {
        NEW = 0,
        UPDATE = 1,
        RENEW = 2,
        DELETE = 3
    }


    /// <summary>
    /// OK and FALSE are 5 and 6.
    /// </summary>
    public enum ReplyStatusEnum
    {
        PROCESSING=1,
        ERROR=2,
        OK=5,
        FALSE=6,

        //Специально для запроса, когда нет ответа
        NoReply = 99
    }

}
