/*
 * Pass-or-fail flag of a captcha check, as ICaptchaManager.Control returns it.
 */
namespace Dashboard.Backend.BLL.DTO.Captcha
{
    public class CaptchaResponse
    {
        public bool success { get; set; }
    }
}
