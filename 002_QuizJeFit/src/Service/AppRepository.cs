/*
 * Keeps the app's AppModel in a lazily created singleton and persists it as JSON in the platform
 * settings store under one key. The Model property loads the stored JSON on first access, and
 * SaveModel writes the whole current model back, so callers change Model and then call SaveModel
 * to keep the change.
 */
using Plugin.Settings;
using QuizJeFit.Model;
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace QuizJeFit.Service
{
    public class AppRepository
    {
        private static volatile AppRepository sInstance;
        private static object syncRoot = new Object();

        /// <summary>
        /// An empty stored value means nothing was saved yet, and LoadModel then keeps a fresh
        /// AppModel.
        /// </summary>
        private static readonly string AppModelDefault = string.Empty;

        private const string AppModelKey = "appRepo";
        private AppModel _model;

        public static AppRepository Instance
        {
            get
            {
                if (sInstance == null)
                {
                    lock (syncRoot)
                    {
                        if (sInstance == null)
                        {
                            sInstance = new AppRepository();
                        }
                    }
                }

                return sInstance;
            }
        }

        public Model.AppModel Model
        {
            get
            {
                if (_model == null)
                {
                    LoadModel();
                }

                return _model;
            }
        }

        public bool IsUnderTest
        {
            get
            {
                // Null-conditional access yields null when there is no user, so this is false
                // instead of throwing.
                return Model.User?.EmailAddress == "tester.one@mail.example" || Model.User?.EmailAddress == "tester.two@mail.example";
            }
        }

        public void SaveModel()
        {
            var serializer = new DataContractJsonSerializer(typeof(Model.AppModel));
            var memoryStream = new MemoryStream();
            serializer.WriteObject(memoryStream, _model);
            // The position is reset after writing so the reader starts at the beginning of the
            // JSON.
            memoryStream.Position = 0;
            var resultModelStr = new StreamReader(memoryStream).ReadToEnd();
            CrossSettings.Current.AddOrUpdateValue(AppModelKey, resultModelStr);
        }

        private void LoadModel()
        {
            // Starting from a new model means a first run with no stored JSON still gets a
            // non-null model.
            _model = new AppModel();
            var resultModelStr = CrossSettings.Current.GetValueOrDefault(AppModelKey, AppModelDefault);
            if (!String.IsNullOrEmpty(resultModelStr))
            {
                var serializer = new DataContractJsonSerializer(typeof(Model.AppModel));
                var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(resultModelStr));
                _model = (Model.AppModel)serializer.ReadObject(memoryStream);
            }
        }
    }
}
