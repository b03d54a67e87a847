using System;

namespace LorroTix.Models
{
    public class ForgotPaswordModel : BaseModel
    {
    }
}
