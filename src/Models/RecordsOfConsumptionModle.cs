/*
 * Data holder for one consumption record: description, time, userid, fee, tradeno and type, all
 * kept as strings, so any arithmetic on fee needs parsing by the caller.
 */
namespace PeltaVio.Models
{
    public class RecordsOfConsumptionModle
    {

        public string description { get; set; }

        public string time { get; set; }

        public string userid { get; set; }
        public string fee { get; set; }
        public string tradeno { get; set; }
        public string type { get; set; }

        public RecordsOfConsumptionModle(string description,string time, string userid, string fee, string tradeno, string type)
        {
            this.description = description;
            this.time = time;
            this.userid = userid;
            this.fee = fee;
            this.tradeno = tradeno;
            this.type = type;
        }
    }
}
