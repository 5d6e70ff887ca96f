namespace Landano.Advertisements.Services
{
    /// <summary>
    /// Information about a reward granted by a rewarded advertisement
    /// </summary>
    public class AdRewardInfo
    {
        /// <summary>
        /// Keys and a zero default reward value shared by the reward flow. Their meaning depends on
        /// the code that reads them.
        /// </summary>
        public const string REWARD_FLOW_KEY = "Reward";
        public const string REWARD_STATUS_KEY = "RewardStatus";
        public const string REWARD_INFO = "AdRewardInfo";
        public const float DEFAULT_REWARD_VALUE = 0f;

        /// <summary>
        /// Result of a reward request
        /// </summary>
        public enum eRewardResult
        {
            REWARD_SUCCESS = 0,
            REWARD_FAILED = 1
        }

        private string m_CurrencyType;
        private float m_Amount;
        private string m_AdvertisementID;

        /// <summary>
        /// Leaves the currency type and advertisement ID null and the amount at 0.
        /// </summary>
        public AdRewardInfo() { }

        /// <summary>
        /// Constructor for the reward information
        /// </summary>
        /// <param name="currencyType">Type of currency being rewarded</param>
        /// <param name="amount">Amount being rewarded</param>
        /// <param name="advertisementID">Identifier of the advertisement that granted the reward</param>
        public AdRewardInfo(string currencyType, float amount, string advertisementID)
        {
            m_CurrencyType = currencyType;
            m_Amount = amount;
            m_AdvertisementID = advertisementID;
        }

        /// <summary>
        /// Type of currency being rewarded
        /// </summary>
        public string CurrencyType { get { return m_CurrencyType; } }

        /// <summary>
        /// Amount being rewarded
        /// </summary>
        public float Amount
        {
            get { return m_Amount; }
            // Amount is the only settable member. Currency type and advertisement ID are fixed
            // once constructed.
            set { m_Amount = value; }
        }

        /// <summary>
        /// Identifier of the advertisement that granted the reward
        /// </summary>
        public string AdvertisementID { get { return m_AdvertisementID; } }
    }
}
