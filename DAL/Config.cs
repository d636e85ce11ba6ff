/*
 * Keeps the settings in the XML file at Model.Config.path in step with the static members of
 * Model.Config. initConfig copies every stored setting into those members. Each save or update
 * method reloads the file, overwrites only its own group of nodes from the in-memory values, and
 * writes the whole document back. Because each method touches only its own group, one method never
 * overwrites a group owned by another. Callers must set the Model.Config values before calling a
 * save method, and saveConfig can also switch start-up registration through Utility.Register.
 */
using System;
using Microsoft.Win32;
using System.Xml;

namespace DAL
{
    public class Config
    {
        /// <summary>
        /// Replaced by a freshly loaded document at the start of every public method, so no parsed
        /// state is carried from one call to the next.
        /// </summary>
        private XmlDocument doc = null;

        /// <summary>
        /// 构建方法
        /// </summary>
        public Config()
        {
            
        }

        /// <summary>
        /// 初始化XML文件的内容到内存
        /// </summary>
        public void initConfig()
        {

            // Load errors are swallowed here, but doc already holds the new empty document. Every
            // lookup below then finds nothing: all flags become false, autoUpload becomes false
            // and lastUploadTime becomes MinValue. remindTime, lastRemindTime, uploadTime and
            // autoState keep their earlier values.
            try
            {
                doc = new XmlDocument();
                doc.Load(Model.Config.path);
            }
            catch (Exception)
            {
                
            }
            
            //加载配置信息
            XmlNode node = doc.SelectSingleNode("//autoLogin");
            // Only the exact text "1" counts as true; a missing node, "0", "true" or " 1" all give
            // false.
            if (null != node && node.InnerText == "1")
                Model.Config.autoLogin = true;
            else
                Model.Config.autoLogin = false;

            node = doc.SelectSingleNode("//savePwd");
            if (null != node && node.InnerText == "1")
                Model.Config.savePwd = true;
            else
                Model.Config.savePwd = false;

            node = doc.SelectSingleNode("//topMost");
            if (null != node && node.InnerText == "1")
                Model.Config.topMost = true;
            else
                Model.Config.topMost = false;

            node = doc.SelectSingleNode("//hideIcon");
            if (null != node && node.InnerText == "1")
                Model.Config.hideIcon = true;
            else
                Model.Config.hideIcon = false;

            node = doc.SelectSingleNode("//autoStartUp");
            if (null != node && node.InnerText == "1")
                Model.Config.autoStartUp = true;
            else
                Model.Config.autoStartUp = false;

            node = doc.SelectSingleNode("//remind");
            if (null != node && node.InnerText == "1")
                Model.Config.remind = true;
            else
                Model.Config.remind = false;

            node = doc.SelectSingleNode("//remindTime");
            // A missing or empty node leaves the earlier in-memory value unchanged. Text that is
            // not an integer makes Convert.ToInt32 throw, and nothing in this method catches it.
            if (null != node && node.InnerText != string.Empty)
            {
                Model.Config.remindTime = Convert.ToInt32(node.InnerText);
            }

            // Parsed with the current culture, which matches the DateTime.Now.ToString() text that
            // updateLastRemindTime writes.
            node = doc.SelectSingleNode("//lastRemindTime");
            if (null != node && node.InnerText != "")
                Model.Config.lastRemindTime = Convert.ToDateTime(node.InnerText);

            node = doc.SelectSingleNode("//autoUpload");
            // Unlike remindTime and uploadTime, autoUpload is reset to false when its node is
            // missing or empty, so it never keeps a value from before.
            if (null != node && node.InnerText != "")
            {
                if (node.InnerText == "1")
                    Model.Config.autoUpload = true;
                else
                    Model.Config.autoUpload = false;
            }
            else
            {
                Model.Config.autoUpload = false;
            }
            node = doc.SelectSingleNode("//uploadTime");
            if (null != node && node.InnerText != "")
                Model.Config.uploadTime = Convert.ToInt32(node.InnerText);

            node = doc.SelectSingleNode("//autoState");
            if (null != node && node.InnerText != "")
            {
                Model.Config.autoState = Convert.ToInt32(node.InnerText);
            }
            node = doc.SelectSingleNode("//lastUploadTime");
            // A missing or empty node resets lastUploadTime to DateTime.MinValue, whereas
            // lastRemindTime keeps its previous value in the same case.
            if (null != node && node.InnerText != "")
            {
                Model.Config.lastUploadTime = Convert.ToDateTime(node.InnerText);
            }
            else
            {
                Model.Config.lastUploadTime = DateTime.MinValue;
            }

        }

        /// <summary>
        /// Same as saveConfig(true), so it also updates start-up registration.
        /// </summary>
        public void saveConfig()
        {
            saveConfig(true);
        }

        /// <summary>
        /// 保存配置到XML文件
        /// </summary>
        public void saveConfig(bool startUpSave)
        {

            // Load errors are rethrown here, unlike in initConfig, so nothing is written when the
            // file cannot be read.
            try
            {
                doc = new XmlDocument();
                doc.Load(Model.Config.path);
            }
            catch (Exception)
            {
                throw;
            }

            //开机启动设定
            XmlNode node = doc.SelectSingleNode("//autoStartUp");
            Utility.Register reg = new Utility.Register();
            // Every node this method writes must already exist in the file; if SelectSingleNode
            // returns null, the InnerText assignment throws before anything is saved.
            if (Model.Config.autoStartUp)
            {
                node.InnerText = "1";
            }
            else
            {
                node.InnerText = "0";
            }
            // Errors from registration are swallowed so the XML below is still saved. With
            // startUpSave false, the flag is written but registration is not touched.
            try
            {
                if (startUpSave)
                {
                    // Decided from the text just written, which mirrors Model.Config.autoStartUp.
                    // The executable path is built from the application base directory.
                    if (node.InnerText == "1")
                    {
                        reg.StartUp(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cat_assistant.exe"), true);
                    }
                    else
                    {
                        reg.StartUp(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cat_assistant.exe"), false);
                    }
                }
            }
            catch (Exception)
            {
            }
            node = doc.SelectSingleNode("//autoLogin");
            if (Model.Config.autoLogin)
                node.InnerText = "1";
            else
                node.InnerText = "0";

            node = doc.SelectSingleNode("//topMost");
            if (Model.Config.topMost)
                node.InnerText = "1";
            else
                node.InnerText = "0";

            node = doc.SelectSingleNode("//savePwd");
            if (Model.Config.savePwd)
            {
                node.InnerText = "1";
            }
            else
            {
                node.InnerText = "0";
            }

            node = doc.SelectSingleNode("//hideIcon");
            if (Model.Config.hideIcon)
                node.InnerText = "1";
            else
                node.InnerText = "0";

            // Writes the whole reloaded document, so nodes this method did not touch are saved
            // exactly as they were read.
            doc.Save(Model.Config.path);
        }

        public void saveServerConfig()
        {

        }


        /// <summary>
        /// 保存记账提示到XML文件
        /// </summary>
        public void saveRemindConfig()
        {
            // Handles only remind and remindTime; lastRemindTime is written separately by
            // updateLastRemindTime.
            try
            {
                doc = new XmlDocument();
                doc.Load(Model.Config.path);
            }
            catch (Exception)
            {
                throw;
            }

            XmlNode node = doc.SelectSingleNode("//remind");
            if (Model.Config.remind)
                node.InnerText = "1";
            else
                node.InnerText = "0";

            node = doc.SelectSingleNode("//remindTime");
            // Written as plain integer text, which initConfig reads back with Convert.ToInt32.
            node.InnerText = Model.Config.remindTime.ToString();
            doc.Save(Model.Config.path);
        }


        /// <summary>
        /// 保存账本自动上传云端设置
        /// </summary>
        public void saveUploadConfig()
        {
            try
            {
                doc = new XmlDocument();
                doc.Load(Model.Config.path);
            }
            catch (Exception)
            {
                throw;
            }

            // The upload group is autoUpload, uploadTime and autoState. As in saveConfig, each of
            // these nodes must already exist in the file.
            XmlNode node = doc.SelectSingleNode("//autoUpload");
            if (Model.Config.autoUpload)
            {
                node.InnerText = "1";
            }
            else
            {
                node.InnerText = "0";
            }
            node = doc.SelectSingleNode("//uploadTime");
            node.InnerText = Model.Config.uploadTime.ToString();
            node = doc.SelectSingleNode("//autoState");
            node.InnerText = Model.Config.autoState.ToString();
            doc.Save(Model.Config.path);
        }
        /// <summary>
        /// 当用户选择稍后提示 再记录时间
        /// </summary>
        public void updateLastRemindTime()
        {
            try
            {
                doc = new XmlDocument();
                doc.Load(Model.Config.path);
            }
            catch (Exception)
            {
                throw;
            }

            XmlNode node = doc.SelectSingleNode("//lastRemindTime");
            // The file gets current-culture text without fractional seconds, while memory gets a
            // separate DateTime.Now. After a reload the two values can therefore differ slightly.
            node.InnerText = DateTime.Now.ToString();
            Model.Config.lastRemindTime = DateTime.Now;
            doc.Save(Model.Config.path);
        }
        /// <summary>
        /// 更新最后一次上传账本时间
        /// </summary>
        public void updateLastUploadTime()
        {
            try
            {
                doc = new XmlDocument();
                doc.Load(Model.Config.path);
            }
            catch (Exception)
            {
                throw;
            }

            // Same pattern as updateLastRemindTime, applied to the lastUploadTime node.
            XmlNode node = doc.SelectSingleNode("//lastUploadTime");
            node.InnerText = DateTime.Now.ToString();
            Model.Config.lastUploadTime = DateTime.Now;
            doc.Save(Model.Config.path);
        }
    }
}
