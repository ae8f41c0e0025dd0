/*
 * Declares the message protocol kinds and the control codes of a message. ControlType values fall
 * into separate ranges for simple, normal request, normal response, stream and private messages
 * plus Error, and all fit in one byte, the largest being 255.
 */
namespace PRIVITIA.Welfare.Common.TSS.MessageProtocol {
    internal enum CmpProtocol {
        Simple = 1,
        Normal = 2,
        Stream = 3
    }
    internal enum ControlType {
        SimpleRequest = 1,
        SimpleResponse = 2,
        NormalRequestAndDone = 16,
        NormalRequestAndMoreData = 17,
        NormalRequestCancel = 19,
        NormalRequestSendMoreData = 20,
        NormalResponseAndDone = 32,
        NormalResponseAndMoreData = 33,
        NormalResponseSendMoreData = 34,
        StreamDone = 160,
        StreamMoreData = 161,
        StreamCancel = 162,
        PrivateConnect = 225,
        PrivateDisconnect = 226,
        PrivateConfirm = 227,
        PrivatePing = 237,
        PrivatePong = 238,
        Error = 255
    }
}
