/*
 * Declares adding an attachment from its model and deleting one by integer id.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IAttachmentService
    {
        Task<ResponseModel<Attachment>> AddAttachment(Attachment model);
        Task<ResponseModel<Attachment>> DeleteAttachment(int id);
    }
}
