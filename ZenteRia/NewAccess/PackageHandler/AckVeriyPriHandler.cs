/*
 * Handles the reply to a privilege verify command. Byte 0 is the status and byte 1 says whether
 * the tunnel's privileges already match. The reply 01 01 posts CMD_FINISHED. Status 01 with any
 * other second byte posts progress and sets the same verify package back as the client's current
 * send package. Any other status, or an empty reply, posts NOT_FOUND_DATA.
 */
namespace ZenteRia.NewAccess.PackageHandler
{
    using System.Collections.Generic;

    using SysaniaCommon;

    using ZenteRia.NewAccess.Constant;
    using ZenteRia.NewAccess.Dto;
    using ZenteRia.NewAccess.Model.common;
    using ZenteRia.NewAccess.Package;
    using ZenteRia.NewAccess.Service;

    /// <summary>
    /// The ack veriy pri handler.
    /// </summary>
    public class AckVeriyPriHandler : HandlerBase
    {
        /// <summary>
        /// Gets the package length.
        /// </summary>
        protected override int packageLength => 2;

        /// <summary>
        /// 处理权限校验应答
        /// </summary>
        /// <param name="package">
        /// 接收数据类
        /// </param>
        /// <param name="dataList">
        /// 接收数据包集合
        /// </param>
        protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
        {
            var result = itemsToBytesList(dataList) ;
            ClientMsgModel msgModel = null;
            // Only the first item is examined, and status 0x01 counts as success.
            if (result != null && result.Count > 0 && result[0][0] == 0x01)
            {
                
                if (result[0][1] == 0x01)
                {
                    msgModel = new ClientMsgModel(Model.common.EnumClientMsgType.CMD_FINISHED);
                    msgModel.msg = "该门禁通道权限一致，不需要同步权限数据！";
                    postMessageToClient(package, msgModel);
                }
                else
                {
                    // A mismatch reply that answers some other command posts nothing and leaves
                    // currentSendPackage unchanged.
                    if (package.responsiveForCmd is Package.Send.SendVeriyPriPackage)
                    {
                        var sendPackage = (Package.Send.SendVeriyPriPackage)package.responsiveForCmd;
                        msgModel = new ClientMsgModel(Model.common.EnumClientMsgType.CMD_BEGIN_UNLOCK);
                        msgModel.businessType = 99;
                        msgModel.Maximum = 10;
                        msgModel.msg = $"通道索引：{package.tunnelIndex} 指令已执行, 等待权限CRC上传中... ";
                        postMessageToClient(package, msgModel);

                        package.client.currentSendPackage =  sendPackage;
                    }
                }
            }
            else
            {
                msgModel = new ClientMsgModel(Model.common.EnumClientMsgType.NOT_FOUND_DATA);
                msgModel.msg = "权限校验指令执行失败，请重试！";
                postMessageToClient(package, msgModel);
            }           
        }
    }
}
