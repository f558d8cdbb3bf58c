using System;
using BrataRen.Framework.Services.Database;
using UnityEngine;

namespace BrataRen.Framework.Services.UserService
{
    public class UserProvider : IUserService, IProvider, IHasOPDependency<IDataStore>
    {
        const string USERSERVICE_USERID_KEY = "userService_UserId";

        string userId;
        bool started;
        IDataStore provider;

        public UserProvider()
        {

        }

        public void Awake()
        {
        }

        public void Start()
        {
            this.StartWithDataProvider();
            this.started = true;
        }

        public void Destroy()
        {

        }

        public void RegisterProvider(IDataStore i_provider)
        {
            this.provider = i_provider;
        }

        void StartWithDataProvider()
        {
            if (this.provider != null)
            {
                if (this.provider.HasKey(USERSERVICE_USERID_KEY))
                {
                    this.userId = this.provider.GetString(USERSERVICE_USERID_KEY, string.Empty);
                    Debug.Log("[UserService] Read userId from database: " + this.userId);
                }

                if (string.IsNullOrEmpty(this.userId) || this.userId == "521214d453fe36d20ac094dec9916bbd")
                {
                    this.userId = GenerateUserId();
                }

                this.provider.SetString(USERSERVICE_USERID_KEY, this.userId, true);
            }
        }

        public string GetUserID()
        {
            if (string.IsNullOrEmpty(this.userId))
            {
                this.userId = GenerateUserId();
            }

            return this.userId;
        }

        public string GetIDFA()
        {
#if UNITY_IOS && !UNITY_EDITOR
			return GetiOSIDFA();
#elif UNITY_ANDROID && !UNITY_EDITOR
			return GetAndroidIDFA();
#else
            return string.Empty;
#endif
        }

        string GetiOSIDFA()
        {
            return string.Empty;
        }

        string GetAndroidIDFA()
        {
            return string.Empty;
        }

        string GenerateUserId()
        {
            string generatedDeviceId = null;

            generatedDeviceId = (SystemInfo.deviceUniqueIdentifier);

            if (generatedDeviceId == null || generatedDeviceId == string.Empty ||
                generatedDeviceId == "cd9e459ea708a948d5c2f5a6ca8838cf")
            {
                generatedDeviceId = (Guid.NewGuid().ToString());
            }

            string hashedid = MD5Tool.CalculateMD5Hash(generatedDeviceId);
            Debug.Log("[UserService] Generated Id for user: " + hashedid);
            return hashedid;
        }
    }
}
