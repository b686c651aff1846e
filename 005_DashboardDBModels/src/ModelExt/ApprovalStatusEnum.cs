/*
 * Approval states start at 1, so an unset value (0) matches no member. The aliases share the four
 * numbers and compare equal, and ToString may return any of a value's names.
 */
namespace Dashboard.DB.Models.ModelExt
{
    public enum ApprovalStatusEnum
    {
        NotSent = 1,
        ForApproval = 2,
        NotApproved = 3,
        Approved = 4,
        // Те же статусы под именами, которыми их читают 001 и 003
        НЕУТВЕРЖДЕННЫЙ = NotSent, notSend = NotSent,
        НА_УТВЕРЖДЕНИИ = ForApproval, Sent = ForApproval, sent = ForApproval, UnderReview = ForApproval,
        ОТКЛОНЕННЫЙ = NotApproved, Declined = NotApproved, approveFail = NotApproved,
        УТВЕРЖДЕННЫЙ = Approved,
    }
}
