// Stand-in for brainCloud's ACL (BrainCloud.Common): what players other than the owner may do with an
// entity, written as JSON. The stand-in server stores and returns it but does not enforce it.
namespace BrainCloud.Common
{
    public class ACL
    {
        public enum Access
        {
            None = 0,
            ReadOnly = 1,
            ReadWrite = 2
        }

        private readonly Access m_other;

        public ACL(Access other)
        {
            m_other = other;
        }

        public string ToJsonString()
        {
            return "{\"other\":" + (int)m_other + "}";
        }
    }
}
