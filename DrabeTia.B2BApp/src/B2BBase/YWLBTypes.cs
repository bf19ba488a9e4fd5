/*
 * Business categories are held as fixed integer codes, and UnKnow marks one not recognised.
 */
namespace DrabeTia.B2BApp.B2BBase
{
    // 业务类型
	public enum YWLBTypes
	{
		Putong = 48,
		Xinyong= 49,
		Qiquan = 57,
		Speed = 56,
        CreditSpeed = 52,
        UnKnow = 117, //未知
	}
}
