/*
 * Holds a rate as a long, a description and a referral coupon discount percent, each settable
 * after construction.
 */
namespace DorvoTix.Models
{
    public class Pack
    {
        public long Rate { get; set; }
        public string Description { get; set; }
        public double ReferralCouponDiscountPercent { get; set; }

        /// <summary>
        /// Leaves ReferralCouponDiscountPercent at its default of 0.
        /// </summary>
        public Pack(long rate, string desc)
        {
            Rate = rate;
            Description = desc;
        }

        public Pack(long rate, string desc, double refCouponDiscount)
        {
            Rate = rate;
            Description = desc;
            ReferralCouponDiscountPercent = refCouponDiscount;
        }
    }
}
