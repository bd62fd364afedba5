/*
 * Fixed set of server endpoint paths, each an instance of a type whose only constructor is
 * private. Callers therefore pick from these static values and cannot create new ones.
 */
using UnityEngine;
 
using Messages;

namespace Network
{
    public class API
    {
		/// <summary>
		/// Holds only the part of the address after the host, always starting with a slash.
		/// </summary>
		public readonly string path;
        /// <summary>
        /// Private so that the static fields below are the only instances.
        /// </summary>
        private API(string path) { this.path = path; }


        // USER RELATED API
        public static API Login = new API("/access/login");
        public static API Name = new API("/access/name");
        public static API Email = new API("/access/email");

		// PVP RELATED API
		public static API Spin = new API("/spinner/spin");
		public static API Attack = new API("/pvp/attack");

		public static API Buy = new API("/inventory/buy");
		public static API Repair = new API("/inventory/repair");

		public static API Rankings = new API("/social/ranking");

		/// <summary>
		/// Endpoints share a first path segment by feature area, such as access, pvp, social,
		/// metrics, payment and rewards, but the fields are not kept in that grouping here.
		/// </summary>
		public static API Steal = new API("/pvp/steal");

		// Metrics Api
		public static API Event = new API("/metrics/event");
		public static API Campaign = new API("/metrics/campaign");
		public static API Loading = new API("/metrics/load");

		public static API Avatar = new API("/social/avatar"); 
		public static API Info = new API("/social/info");

		public static API Revenge = new API("/pvp/revenge"); 


		public static API Target = new API("/pvp/target");
		public static API Invite = new API("/social/invite");
		public static API SetFb = new API("/social/setFb");

		public static API SetDevice = new API("/social/setDevice");
		public static API LoginNoFb = new API("/access/loginNoFb");

		//Payment Api
		public static API Products = new API("/payment/products");
		/// <summary>
		/// This endpoint and Products share the payment segment.
		/// </summary>
		public static API Validate = new API("/payment/validate");


		public static API Rate = new API("/rewards/rate");
		public static API VideoRewards = new API("/rewards/video");
		public static API DailyRewards = new API("/rewards/daily");
		public static API SpecialPrice = new API("/rewards/special");


		/// <summary>
		/// This path sits under rewards alongside the rate, video, daily and special endpoints.
		/// </summary>
		public static API DailyRewardsTicket = new API("/rewards/ticket");
	}
}
