/*
 * Shared networking helpers built around a binary wire format. WriteObject and ReadObject frame a
 * value as a big-endian length, a type byte, an optional registered type name and a payload, using
 * WriteType/ReadType, WriteString/ReadString and the fixed-width integer helpers beneath them.
 * Object payloads go through protobuf-net and must first be named in a registry filled by
 * RegisterTypes; ReaderWriterLocks guard that registry and the tag-to-handler table. The integer
 * stream helpers borrow scratch buffers from HeadBuffers and return them. Alongside these sit
 * logging through an optional INetLogger, time-based reference ids, lock-free flag updates, and
 * RSA and AES helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
namespace FenlaTra.Net {
	public static class NetUtils {
		public static readonly BufferPool HeadBuffers = new BufferPool(32, 256);
		public static readonly BufferPool DataBuffers = new BufferPool(1024);
		private static readonly Type ByteArrayType = typeof(byte[]);
		private static readonly Type StreamType = typeof(Stream);

		internal const int CT_LockTimeout = 10000;
		/// <summary>
		/// Used in three roles below: the AES key length in bytes, the shift that folds a hash code
		/// into 16 bits, and the exclusive upper bound for server flags.
		/// </summary>
		public const int AES_ENC_BIT = 16;

		private static ReaderWriterLock typeLock = new ReaderWriterLock();
		/// <summary>
		/// Both maps are filled together by RegisterTypes and read by GetType/GetTypeName, with
		/// every access going through typeLock.
		/// </summary>
		private static Dictionary<string, Type> dicKeyTypes = new Dictionary<string, Type>();
		private static Dictionary<Type, string> dicTypeKeys = new Dictionary<Type, string>();
		/// <summary>
		/// Returns null when the type was never registered, which WriteType turns into an
		/// exception.
		/// </summary>
		private static string GetTypeName(Type type) {
			typeLock.AcquireReaderLock(Timeout.Infinite);
			string key;
			try {
				dicTypeKeys.TryGetValue(type, out key);
			} finally {
				typeLock.ReleaseReaderLock();
			}
			return key;
		}
		private static Type GetType(string typeName) {
			typeLock.AcquireReaderLock(Timeout.Infinite);
			Type type;
			try {
				dicKeyTypes.TryGetValue(typeName, out type);
			} finally {
				typeLock.ReleaseReaderLock();
			}

			return type;
		}

		private static Dictionary<string, ProcessMessageHandler> messageProcedures = new Dictionary<string, ProcessMessageHandler>();
		private static ReaderWriterLock messageProcedureLock = new ReaderWriterLock();
		/// <summary>
		/// Dictionary.Add throws if the tag is already registered, so remove the old handler before
		/// adding a replacement.
		/// </summary>
		public static void AddMessageProcedure(string tag, ProcessMessageHandler handler) {
			messageProcedureLock.AcquireWriterLock(Timeout.Infinite);
			try { messageProcedures.Add(tag, handler); } finally { messageProcedureLock.ReleaseWriterLock(); }
		}
		public static void RemoveMessageProcedure(string tag) {
			messageProcedureLock.AcquireWriterLock(Timeout.Infinite);
			try { messageProcedures.Remove(tag); } finally { messageProcedureLock.ReleaseWriterLock(); }
		}
		/// <summary>
		/// Returns null for an unknown tag rather than throwing.
		/// </summary>
		public static ProcessMessageHandler GetMessageProcedure(string tag) {
			messageProcedureLock.AcquireReaderLock(Timeout.Infinite);
			ProcessMessageHandler procedure;
			try { messageProcedures.TryGetValue(tag, out procedure); } finally { messageProcedureLock.ReleaseReaderLock(); }
			return procedure;
		}

		public static bool HasLogger { get { return logger != null; } }
		private static INetLogger logger;
		public static INetLogger Logger {
			get { return logger; }
			set { logger = value; }
		}

		private static Encoding utf8NoBom;
		public static Encoding UTF8NoBom {
			get {
				// Racing threads may each build an encoding, but CompareExchange stores only the
				// first, so every caller then sees the same instance.
				if (utf8NoBom == null)
					Interlocked.CompareExchange(ref utf8NoBom, new UTF8Encoding(false), null);
				return utf8NoBom;
			}
		}

		public static void RegisterTypes(params Type[] types) {
			if (types == null || types.Length == 0)
				return;

			typeLock.AcquireWriterLock(Timeout.Infinite);
			try {
				foreach (Type type in types) {
					// Null entries and types already registered are skipped, so registering the
					// same types again has no effect.
					if (type == null || dicTypeKeys.ContainsKey(type))
						continue;

					// Only types carrying protobuf-net's ProtoContract attribute are registered;
					// any other type is skipped without error.
					object[] items = type.GetCustomAttributes(typeof(ProtoBuf.ProtoContractAttribute), false);
					if (items == null || items.Length == 0)
						continue;

					// The contract name, or the CLR type name when that is empty, is the string
					// WriteType puts on the wire. A second type with the same name takes over the
					// name lookup while the first type still maps to that name.
					string name = (items[0] as ProtoBuf.ProtoContractAttribute).Name;
					if (string.IsNullOrEmpty(name))
						name = type.Name;

					dicKeyTypes[name] = type;
					dicTypeKeys[type] = name;
				}
			} finally {
				typeLock.ReleaseWriterLock();
			}
		}

		public static Exception GetRedirectException(Exception ex) {
			// Unwraps reflection-invocation wrappers down to the exception actually thrown; a
			// TargetInvocationException with no inner exception is returned as is.
			while ((ex is TargetInvocationException) && ex.InnerException != null) {
				ex = ex.InnerException;
			}
			return ex;
		}
		public static string GetErrorTrace(Exception error, StackTrace trace) {
			StringBuilder sb = new StringBuilder(512);
			AppendErrorTrace(sb, error, trace);
			return sb.ToString();
		}
		public static void AppendErrorTrace(StringBuilder sb, Exception error, StackTrace trace) {
			if (error == null)
				throw new ArgumentNullException("error");

			// The chain is gathered outer to inner and then written inner first, so the outermost
			// exception, labeled [Exception], comes last.
			List<Exception> errors = new List<Exception>();
			for (Exception e = error; e != null; e = e.InnerException) {
				errors.Add(e);
			}

			for (int i = errors.Count - 1; i >= 0; i--) {
				Exception e = errors[i];
				if (i == 0)
					sb.AppendFormat("[Exception]{0}: {1}\r\n", e.GetType().Name, e.Message);
				else
					sb.AppendFormat("[Inner Exception]{0}: {1}\r\n", e.GetType().Name, e.Message);
				// Exceptions implementing IExceptionLogger add their OtherInfo text before their
				// stack trace.
				IExceptionLogger el = e as IExceptionLogger;
				if (el != null) {
					string other = el.OtherInfo;
					if (!string.IsNullOrEmpty(other)) {
						sb.Append(other);
						sb.AppendLine();
					}
				}
				sb.Append(e.StackTrace);
				if (i > 0)
					sb.AppendLine();
			}

			// The caller-supplied trace, if any, is appended after the whole chain.
			if (trace != null) {
				sb.AppendLine("[Outter Trace]");
				sb.Append(trace.ToString());
			}
		}

		#region 对象的释放
		public static void ReleaseObject(object obj) {
			// Null and non-disposable objects are ignored, and any exception from Dispose is
			// swallowed so that cleanup does not throw.
			IDisposable dispose = obj as IDisposable;
			if (dispose != null) {
				try {
					dispose.Dispose();
				} catch {
				}
			}
		}
		#endregion

		#region 异常上报到服务器及日志打印
		public static void LogError(Exception ex, string titleTemplate, params object[] titleArgus) {
			INetLogger logger = NetUtils.logger;
			// Without a logger this does nothing. The title is formatted only when arguments are
			// supplied, so a template containing braces but no arguments passes through
			// unformatted.
			if (logger != null) {
				if (!string.IsNullOrEmpty(titleTemplate) && titleArgus != null && titleArgus.Length > 0)
					titleTemplate = string.Format(titleTemplate, titleArgus);
				logger.LogError(titleTemplate, ex);
			}
		}
		public static void LogError(Exception ex) {
			LogError(ex, null, new object[0]);
		}
		/// <summary>
		/// Returns shortened text for arrays and long strings, or null, meaning the value should be
		/// logged as is. Arrays longer than 32 show items 0 to 23, then ..., then the last 8, and
		/// nested arrays are shortened recursively.
		/// </summary>
		private static string CheckLogValue(object value) {
			if (value is Array) {
				StringBuilder sb = new StringBuilder();
				Array array = (Array)value;
				int count = array.Length;
				sb.Append(array.GetType().GetElementType().Name);
				sb.Append('(');
				sb.Append(count);
				sb.Append(')');
				sb.Append('[');
				int skipStart = -1;
				if (count > 32) {
					// Example with 40 items: skipStart is 31. At i 24 the loop jumps to 31, the
					// continue increments it to 32, and items 32 to 39 follow, eight in all.
					skipStart = count - 8 - 1;
				}
				for (int i = 0; i < count; i++) {
					if (i == 24 && skipStart > 0) {
						i = skipStart;
						skipStart = -1;
						sb.Append("...");
						continue;
					} else if (i > 0) {
						sb.Append(',');
					}

					object item = array.GetValue(i);
					string itemText;
					if ((itemText = CheckLogValue(item)) != null)
						sb.Append(itemText);
					else
						sb.Append(item);
				}
				sb.Append(']');
				return sb.ToString();
			} else if (value is string) {
				string text = (string)value;
				// Strings over 128 characters keep their first 96 and last 32 characters.
				if (text.Length > 128)
					return text.Substring(0, 96) + "..." + text.Substring(text.Length - 32, 32);
			}
			return null;
		}

		public static void LogInfo(string messageTemplate, params object[] messageArgus) {
			INetLogger logger = NetUtils.logger;
			if (logger != null) {
				if (!string.IsNullOrEmpty(messageTemplate) && messageArgus != null && messageArgus.Length > 0) {
					// args starts as the caller's array and is copied only at the first
					// replacement, so the caller's array is never changed.
					object[] args = messageArgus;
					for (int length = args.Length, i = 0; i < length; ++i) {
						string val;
						if ((val = CheckLogValue(args[i])) != null) {
							if (args == messageArgus) {
								args = new object[length];
								Array.Copy(messageArgus, args, length);
							}
							args[i] = val;
						}
					}
					messageTemplate = string.Format(messageTemplate, args);
				}
				logger.LogInfo(messageTemplate);
			}
		}
		#endregion
		#region 引用号
		/// <summary>
		/// Uses DefaultServerFlag, which starts at -1, meaning all 11 low bits come from the hash.
		/// </summary>
		public static long NewRefId() {
			return NewRefId(defaultServerFlag);
		}

		/// <summary>
		/// Builds a 64-bit id from a mixed-radix time value (years since 2010, day of year, hour,
		/// minute, second, half-millisecond) shifted left 11 bits. That value is ORed with 11 low
		/// bits taken from an object hash code, which can optionally embed a server flag of 0 to
		/// 15.
		/// </summary>
		public static long NewRefId(int serverFlag) {
			if (serverFlag >= AES_ENC_BIT) {
				throw new ArgumentOutOfRangeException("serverFlag", string.Format("服务器标识({0})不得大于15。", serverFlag));
			}
			long id;
			DateTime time = DateTime.UtcNow;

			int year = time.Year;
			if (year < 2010 || year >= 2010 + 64) { //当前时间不得超出范围（2010~2073年）
				throw new Exception(string.Format("当前时间“{0}”不合法。", time.ToString("yyyy-MM-dd HH:mm:ss")));
			}
			// Example: 2011, day 1, 00:00:00.004 gives ((((1*366+1)*24)*60)*60)*500 + 2 =
			// 15854400002. Each year slot spans 366 days, so leap years fit.
			id = (time.Year - 2010) & 0x3F;//6bit => 63年
			id = id * 366 + time.DayOfYear;
			id = id * 24 + time.Hour;
			id = id * 60 + time.Minute;
			id = id * 60 + time.Second;
			id = id * 500 + (time.Millisecond >> 1);	//2ms精度 => 500/s

			int flag;
			// The hash of a fresh object is folded by XORing its high half into its low half; the
			// masks below keep only low bits.
			flag = new object().GetHashCode();	//32bit随机数
			flag = (flag >> AES_ENC_BIT) ^ flag;	//16bit随机数
			if (serverFlag >= 0) {
				// Mask 1807 keeps bits 0-3 and 8-10 of the hash and leaves bits 4-7 for the server
				// flag; with no flag, 2047 keeps all 11 bits.
				flag = (flag & 1807) | (serverFlag << 4);   //7bit随机数 + 4bit服务器标识
			} else {
				flag = flag & 2047; //11bit随机数	
			}

			// Within one time value, each id claims one of 64 slots in refIdBit, chosen from the
			// flag; a slot already taken forces a retry.
			int bitIndex = ((flag >> 6) ^ flag) & 63;
			long bit = 1L << bitIndex;
			bool retry = false;
			lock (refIdLock) { //内存锁定
				// A newer time starts a fresh slot set. An older or equal time reuses refIdBase,
				// so the time part never drops below the last one issued.
				if (id > refIdBase) {
					refIdBase = id;
					refIdBit = bit;
				} else if ((bit & refIdBit) != 0) {
					retry = true;
				} else {
					id = refIdBase;
					refIdBit = refIdBit | bit;
				}
			}
			// The retry yields the thread and starts over with a new hash and possibly a later
			// time.
			if (retry) {
				Thread.Sleep(0);
				return NewRefId(serverFlag);
			}

			//拼接：时间精度（2ms） + 11bit随机数或【7bit随机数 + 4bit服务器标识】
			id = (id << 11) | flag;

			return id;
		}

		public static int DefaultServerFlag {
			get { return defaultServerFlag; }
			set {
				// -1 means no server flag; values 0 to 15 fit the 4 bits NewRefId reserves.
				if (value < -1 || value >= AES_ENC_BIT)
					throw new ArgumentOutOfRangeException("value", "DefaultServerFlag的值，必须是-1~15之间");
				defaultServerFlag = value;
			}
		}
		private static int defaultServerFlag = -1;
		private static long refIdBase = 0;
		private static long refIdBit = 0;
		private static readonly object refIdLock = new object();
		#endregion
		#region CheckExistence
		/// <summary>
		/// Lock-free read-modify-write of a bit field. When the snapshot passes the checks, added
		/// bits are set and then removed bits are cleared, so removed wins where the two overlap.
		/// Example: flag 0101, inclusive 0100, exclusive 0010, added 1000, removed 0001 gives 1100
		/// and true. A zero inclusiveCheck or exclusiveCheck disables that check.
		/// </summary>
		public static bool CheckInclude(ref int flag, int added, int removed, int inclusiveCheck, bool isFullyInclude, int exclusiveCheck, out int oldValue) {
			bool matched = true;
			while (true) {
				oldValue = flag;
				int newValue = oldValue;
				if (inclusiveCheck != 0) {
					if (isFullyInclude) {
						matched = (newValue & inclusiveCheck) == inclusiveCheck;
					} else {
						matched = (newValue & inclusiveCheck) != 0;
					}
				}
				if (matched) {
					if (exclusiveCheck != 0) {
						matched = (newValue & exclusiveCheck) == 0;
					}
					if (matched && added != 0) {
						newValue |= added;
					}
					if (matched && removed != 0) {
						newValue &= ~removed;
					}
				}

				// The exchange also runs when nothing matched, writing the unchanged value. If
				// another thread changed flag since the snapshot, the whole check repeats on the
				// new value, and oldValue always holds the value the checks were made against.
				int currentValue = Interlocked.CompareExchange(ref flag, newValue, oldValue);
				if (currentValue == oldValue)
					break;
				Thread.Sleep(0);
			}
			return matched;
		}

		public static bool CheckInclude(ref int flag, int added, int removed, int inclusiveCheck, bool isFullyInclude, int exclusiveCheck) {
			int oldValue;
			return CheckInclude(ref flag, added, removed, inclusiveCheck, isFullyInclude, exclusiveCheck, out oldValue);
		}

		public static bool CheckInclude(ref int flag, int added, int removed, int inclusiveCheck, int exclusiveCheck) {
			// Uses the any-bit form of the inclusion check.
			return CheckInclude(ref flag, added, removed, inclusiveCheck, false, exclusiveCheck);
		}
		#endregion
		#region RSA加密解密
		/// <summary>
		/// The key size is the provider's default, and keys are exchanged as the XML strings that
		/// ToXmlString produces.
		/// </summary>
		public static void RSACreate(out string privateKey, out string publicKey) {
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
				privateKey = rsa.ToXmlString(true);
				publicKey = rsa.ToXmlString(false);
			}
		}
		public static void RSAEncrypt(string publicKey, Stream src, Stream dest) {
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
				rsa.FromXmlString(publicKey);
				// PKCS#1 v1.5 padding (fOAEP false) costs 11 bytes per block, so a 1024-bit key
				// encrypts 117-byte chunks into 128-byte blocks.
				int lenLimit = rsa.KeySize / 8 - 11;
				byte[] buffer = new byte[lenLimit];
				while (true) {
					int len = src.Read(buffer, 0, lenLimit);
					if (len <= 0)
						break;

					byte[] block = buffer;
					// A short final chunk is copied to an exact-size array because Encrypt takes
					// the whole array.
					if (len != lenLimit) {
						block = new byte[len];
						Array.Copy(buffer, 0, block, 0, len);
					}

					byte[] encrypted = rsa.Encrypt(block, false);
					dest.Write(encrypted, 0, encrypted.Length);
				}//while
			}
		}
		public static void RSADecrypt(string privateKey, Stream src, Stream dest) {
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
				rsa.FromXmlString(privateKey);
				// Each ciphertext block is exactly KeySize/8 bytes, matching what RSAEncrypt
				// writes.
				int lenLimit = rsa.KeySize / 8;
				byte[] buffer = new byte[lenLimit];
				while (true) {
					int len = src.Read(buffer, 0, lenLimit);
					if (len <= 0)
						break;

					byte[] block = buffer;
					if (len != lenLimit) {
						block = new byte[len];
						Array.Copy(buffer, 0, block, 0, len);
					}

					byte[] decrypted = rsa.Decrypt(block, false);
					dest.Write(decrypted, 0, decrypted.Length);
				}//while
			}
		}

		#endregion

		#region AES加密、解密
		/// <summary>
		/// The key is the first 16 bytes of secretKeyBytes, zero-filled if shorter. The IV is
		/// filled from the same 16 bytes, so both sides only need to share the key.
		/// </summary>
		private static RijndaelManaged GetRijndaelManaged(byte[] secretKeyBytes) {
			byte[] key = new byte[AES_ENC_BIT];
			Array.Copy(secretKeyBytes, key, Math.Min(key.Length, secretKeyBytes.Length));
			byte[] iv = new byte[16];
			Array.Copy(key, iv, AES_ENC_BIT);

			RijndaelManaged rijndaelManaged = new RijndaelManaged {
				Mode = CipherMode.CBC,
				Padding = PaddingMode.PKCS7,
				KeySize = 128,
				BlockSize = 128,
				Key = key,
				IV = iv
			};
			return rijndaelManaged;
		}

		public static byte[] AesEncrypt(byte[] key, byte[] src, int index, int length) {
			if (src == null || key == null)
				return null;

			RijndaelManaged rijndaelManaged = GetRijndaelManaged(key);
			// PKCS7 padding rounds the output up to the next 16-byte multiple: 20 bytes become 32,
			// and 16 also become 32. A null key or src returns null.
			return rijndaelManaged.CreateEncryptor().TransformFinalBlock(src, index, length);
		}
		public static byte[] AesDecrypt(byte[] key, byte[] src, int index, int length) {
			if (src == null || key == null)
				return null;

			RijndaelManaged rijndaelManaged = GetRijndaelManaged(key);
			return rijndaelManaged.CreateDecryptor().TransformFinalBlock(src, index, length);
		}
		public static CryptoStream GetAESDecryptStream(byte[] key, Stream src) {
			RijndaelManaged rijndaelManaged = GetRijndaelManaged(key);
			// Returns a read-mode stream that decrypts what is read from src; the caller disposes
			// it.
			return new CryptoStream(src, rijndaelManaged.CreateDecryptor(), CryptoStreamMode.Read);
		}
		public static CryptoStream GetAESEncryptStream(byte[] key, Stream dest) {
			RijndaelManaged rijndaelManaged = GetRijndaelManaged(key);
			// In write mode, the final padded block is emitted only when the stream is flushed
			// with FlushFinalBlock or disposed.
			return new CryptoStream(dest, rijndaelManaged.CreateEncryptor(), CryptoStreamMode.Write);
		}
		#endregion

		#region 对象序列化、反序列化
		/// <summary>
		/// Packs the time as decimal digits yyyyMMddHHmmss, so 2015-03-07 08:09:10 becomes
		/// 20150307080910; milliseconds are not kept.
		/// </summary>
		static private long GetDateTime(DateTime time) {
			long value = time.Year;
			value = value * 100 + time.Month;
			value = value * 100 + time.Day;
			value = value * 100 + time.Hour;
			value = value * 100 + time.Minute;
			value = value * 100 + time.Second;
			return value;
		}
		static private DateTime ParseDateTime(long value) {
			// Peels off two decimal digits at a time from the right, reversing GetDateTime.
			int second = (int)(value % 100);
			value /= 100;
			int minute = (int)(value % 100);
			value /= 100;
			int hour = (int)(value % 100);
			value /= 100;
			int day = (int)(value % 100);
			value /= 100;
			int month = (int)(value % 100);
			value /= 100;

			return new DateTime((int)value, month, day, hour, minute, second);
		}
		/// <summary>
		/// The frame is a 4-byte big-endian length (or -1 with no body for null), then a type byte
		/// from WriteType, an optional type name, and the payload. The length counts everything
		/// after the 4-byte prefix.
		/// </summary>
		public static void WriteObject(CacheStream dest, object value) {
			if (value == null) {
				WriteInteger(dest, -1);
				return;
			}

			// Reserves the length slot, which is filled once the payload size is known.
			int blockStart = dest.Skip(4);
			Type type = value.GetType();
			int typeCode = WriteType(dest, type);
			switch (typeCode) {
			case (int)TypeCode.Object:
				ProtoBuf.Serializer.Serialize(dest, value);
				break;
			case (int)TypeCode.Boolean:
				dest.WriteByte((bool)value ? (byte)1 : (byte)0);
				break;
			case (int)TypeCode.Byte:
				dest.WriteByte((byte)value);
				break;
			case (int)TypeCode.Int16:
				WriteShort(dest, (short)value);
				break;
			case (int)TypeCode.Int32:
				WriteInteger(dest, (int)value);
				break;
			case (int)TypeCode.Int64:
				WriteLong(dest, (long)value);
				break;
			case (int)TypeCode.Single:
				// Floats and doubles travel as round-trip R strings and decimals as plain text,
				// all parsed back by ReadObject.
				WriteString(dest, ((float)value).ToString("R"));
				break;
			case (int)TypeCode.Double:
				WriteString(dest, ((double)value).ToString("R"));
				break;
			case (int)TypeCode.Decimal:
				WriteString(dest, ((decimal)value).ToString());
				break;
			case (int)TypeCode.DateTime:
				WriteLong(dest, GetDateTime((DateTime)value));
				break;
			case (int)TypeCode.String:
				WriteString(dest, (string)value);
				break;
			// 19 lies past TypeCode's last value (String, at 18) and tags raw bytes. A stream's
			// content is copied, so the reader always gets a byte[].
			case 19:
				Stream stream = value as Stream;
				if (stream != null) {
					dest.WriteFrom(stream);
				} else {
					byte[] bytes = (byte[])value;
					dest.Write(bytes, 0, bytes.Length);
				}
				break;
			}

			// Back-patches the reserved slot with the block size, then continues writing at the
			// block end.
			int blockEnd = dest.SuspendWrite(blockStart);
			WriteInteger(dest, blockEnd - blockStart - 4);
			dest.ResumeWrite(blockEnd);
		}
		public static object ReadObject(Stream src) {
			int size = ReadInteger(src);
			// -1 means null; any other negative length is rejected.
			if (size < 0) {
				if (size == -1) {
					return null;
				}
				throw new Exception("读取到错误的长度：" + size);
			}
			object obj;
			// Everything for this value is read through a FixedReadStream built with the block
			// size.
			using (FixedReadStream blockStream = new FixedReadStream(src, size)) {
				Type type = ReadType(blockStream);
				if (type == ByteArrayType) {
					// The type byte is part of the block, so the byte-array payload is size minus
					// 1.
					int byteCount = size - 1;
					byte[] bytes = new byte[byteCount];
					blockStream.Read(bytes, 0, byteCount);
					obj = bytes;
				} else {
					switch (System.Type.GetTypeCode(type)) {
					case TypeCode.Boolean: {
							int value = blockStream.ReadByte();
							// Only 0 and 1 are valid booleans; anything else, including end of
							// stream, throws.
							if (value == 1) {
								obj = true;
								break;
							} else if (value == 0) {
								obj = false;
								break;
							}
							throw new Exception("");
						}
					case TypeCode.Byte: {
							int value = blockStream.ReadByte();
							if (value < 0)
								throw new Exception("");
							obj = (byte)value;
							break;
						}
					case TypeCode.Int16:
						obj = ReadShort(blockStream);
						break;
					case TypeCode.Int32:
						obj = ReadInteger(blockStream);
						break;
					case TypeCode.Int64:
						obj = ReadLong(blockStream);
						break;
					case TypeCode.Single:
						obj = float.Parse(ReadString(blockStream));
						break;
					case TypeCode.Double:
						obj = double.Parse(ReadString(blockStream));
						break;
					case TypeCode.Decimal:
						obj = decimal.Parse(ReadString(blockStream));
						break;
					case TypeCode.DateTime:
						obj = ParseDateTime(ReadLong(blockStream));
						break;
					case TypeCode.String:
						obj = ReadString(blockStream);
						break;
					default:
						// Handles registered protobuf types, the only Object types ReadType
						// returns.
						obj = ProtoBuf.Serializer.Deserialize(type, blockStream);
						break;
					}
				}
			}
			return obj;
		}
		#endregion
		#region 类型
		/// <summary>
		/// Writes the type byte, plus the registered name for Object, and returns the code so
		/// WriteObject can pick the payload encoding. Byte arrays and any Stream subtype share code
		/// 19, while unregistered classes and unlisted TypeCodes such as Char or UInt32 throw.
		/// </summary>
		public static int WriteType(CacheStream dest, Type type) {
			byte typeCode = 0;
			string typeName = null;
			if (type == ByteArrayType || StreamType.IsAssignableFrom(type)) {
				typeCode = 19;
			} else {
				switch (System.Type.GetTypeCode(type)) {
				case TypeCode.Object:
					typeName = GetTypeName(type);
					if (typeName == null)
						throw new ArgumentOutOfRangeException(string.Format("不支持对引用类型“{0}”进行序列化。", type));
					typeCode = (byte)TypeCode.Object;
					break;
				default:
					throw new ArgumentOutOfRangeException(string.Format("不支持对类型“{0}”进行序列化。", type));
				case TypeCode.Boolean:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
				case TypeCode.DateTime:
				case TypeCode.String:
					typeCode = (byte)System.Type.GetTypeCode(type);
					break;
				}
			}
			dest.WriteByte(typeCode);
			if (typeName != null) {
				WriteString(dest, typeName);
			}

			return typeCode;
		}
		public static Type ReadType(Stream src) {
			int typeCode = src.ReadByte();
			if (typeCode < 0) {
				throw new Exception("无法读取类型标识！");
			}
			// Codes 20 and above lie beyond any value WriteType produces.
			if (typeCode >= 20) {
				throw new Exception("读取到错误的类型标识：" + typeCode);
			}
			if (typeCode == 19)
				return ByteArrayType;

			Type type = null;
			switch (typeCode) {
			case (int)TypeCode.Object:
				// The name must have been registered with RegisterTypes in this process, or the
				// read fails.
				string typeName = ReadString(src);
				type = GetType(typeName);
				if (type == null) {
					throw new ArgumentOutOfRangeException(string.Format("无法解析引用类型“{0}”。", typeName));
				}
				break;
			default:
				throw new Exception("读取到错误的类型标识：" + typeCode);
			case (int)TypeCode.Boolean:
				type = typeof(bool);
				break;
			case (int)TypeCode.Char:
				type = typeof(char);
				break;
			case (int)TypeCode.Byte:
				type = typeof(byte);
				break;
			case (int)TypeCode.Int16:
				type = typeof(short);
				break;
			case (int)TypeCode.Int32:
				type = typeof(int);
				break;
			case (int)TypeCode.Int64:
				type = typeof(long);
				break;
			case (int)TypeCode.Single:
				type = typeof(float);
				break;
			case (int)TypeCode.Double:
				type = typeof(double);
				break;
			case (int)TypeCode.Decimal:
				type = typeof(decimal);
				break;
			case (int)TypeCode.DateTime:
				type = typeof(DateTime);
				break;
			case (int)TypeCode.String:
				type = typeof(string);
				break;
			}
			return type;
		}
		#endregion
		#region 字符串
		/// <summary>
		/// Null writes length -1 and empty writes 0, keeping the two distinct on read. Otherwise
		/// the length is the UTF-8 byte count, not the character count; a single CJK character
		/// gives 3.
		/// </summary>
		public static void WriteString(CacheStream dest, string name) {
			if (name == null) {
				WriteInteger(dest, -1);
				return;
			}
			if (name.Length == 0) {
				WriteInteger(dest, 0);
				return;
			}

			int lengthPosition = dest.Skip(4);
			// Flush pushes the encoded bytes into dest so that its Length covers them before the
			// length is computed.
			StreamWriter writer = new StreamWriter(dest, UTF8NoBom);
			writer.Write(name);
			writer.Flush();

			int end = (int)dest.Length;
			int len = end - lengthPosition - 4;
			int resumePosition = dest.SuspendWrite(lengthPosition);
			WriteInteger(dest, len);
			dest.ResumeWrite(resumePosition);
		}
		public static string ReadString(Stream src) {
			int len = ReadInteger(src);
			if (len < 0) {
				if (len == -1) {
					return null;
				}
				throw new Exception(string.Format("读取字符串出现异常（错误的长度：{0}）。", len));
			}
			if (len == 0) {
				return string.Empty;
			}

			// The reader reads to the end of the FixedReadStream built with len.
			using(FixedReadStream block = new FixedReadStream(src, len)) {
				StreamReader reader = new StreamReader(block, UTF8NoBom);
				return reader.ReadToEnd();
			}
		}
		#endregion
		#region 整型
		public static void WriteLong(Stream dest, long value) {
			// Writes big-endian, most significant byte first, using a buffer borrowed from
			// HeadBuffers and returned after the write.
			byte[] buffer = NetUtils.HeadBuffers.GetBuffer();
			WriteLong(buffer, 0, value);
			dest.Write(buffer, 0, 8);
			NetUtils.HeadBuffers.ReturnBuffer(buffer);
		}
		public static void WriteLong(byte[] destBuffer, int destIndex, long value) {
			unchecked {
				destBuffer[destIndex++] = (byte)(value >> 56);
				destBuffer[destIndex++] = (byte)(value >> 48);
				destBuffer[destIndex++] = (byte)(value >> 40);
				destBuffer[destIndex++] = (byte)(value >> 32);
				destBuffer[destIndex++] = (byte)(value >> 24);
				destBuffer[destIndex++] = (byte)(value >> 16);
				destBuffer[destIndex++] = (byte)(value >> 8);
				destBuffer[destIndex++] = (byte)value;
			}
		}
		public static long ReadLong(Stream src) {
			int size;
			long value = 0;
			byte[] buffer = NetUtils.HeadBuffers.GetBuffer();
			// Only a single Read returning all 8 bytes is accepted, and the buffer is returned
			// before any exception.
			size = src.Read(buffer, 0, 8);
			if (size == 8) {
				value = ReadLong(buffer, 0);
			}
			NetUtils.HeadBuffers.ReturnBuffer(buffer);
			if (size != 8) {
				throw new Exception(string.Format("无法从流中读取整型数据（size: {0}）。", size));
			}

			return value;
		}
		public static long ReadLong(byte[] srcBuffer, int srcIndex) {
			unchecked {
				// Assembles the bytes most significant first in a ulong and then reinterprets
				// them, so 80 00 00 00 00 00 00 00 gives long.MinValue.
				return (long)((((((((((((((((ulong)srcBuffer[srcIndex++] << 8) | srcBuffer[srcIndex++]) << 8) | srcBuffer[srcIndex++]) << 8) | srcBuffer[srcIndex++]) << 8) | srcBuffer[srcIndex++]) << 8) | srcBuffer[srcIndex++]) << 8) | srcBuffer[srcIndex++]) << 8) | srcBuffer[srcIndex]));
			}
		}
		public static void WriteInteger(Stream dest, int value) {
			byte[] buffer = NetUtils.HeadBuffers.GetBuffer();
			WriteInteger(buffer, 0, value);
			dest.Write(buffer, 0, 4);
			NetUtils.HeadBuffers.ReturnBuffer(buffer);
		}
		public static void WriteInteger(byte[] destBuffer, int destIndex, int value) {
			unchecked {
				// Example: 0x01020304 is written as 01 02 03 04.
				destBuffer[destIndex++] = (byte)(value >> 24);
				destBuffer[destIndex++] = (byte)(value >> 16);
				destBuffer[destIndex++] = (byte)(value >> 8);
				destBuffer[destIndex] = (byte)value;
			}
		}
		public static int ReadInteger(Stream src) {
			int size;
			int value = 0;
			byte[] buffer = NetUtils.HeadBuffers.GetBuffer();
			size = src.Read(buffer, 0, 4);
			if (size == 4) {
				value = ReadInteger(buffer, 0);
			}
			NetUtils.HeadBuffers.ReturnBuffer(buffer);
			if (size != 4) {
				throw new Exception(string.Format("无法从流中读取整型数据（size: {0}）。", size));
			}

			return value;
		}
		public static int ReadInteger(byte[] srcBuffer, int srcIndex) {
			unchecked {
				// The first byte, shifted by 24, lands in the sign bit, so FF FF FF FF reads as
				// -1, matching how WriteInteger stores -1.
				return (((((srcBuffer[srcIndex++] << 8) | srcBuffer[srcIndex++]) << 8) | srcBuffer[srcIndex++]) << 8) | srcBuffer[srcIndex];
			}
		}
		public static void WriteShort(Stream dest, short value) {
			byte[] buffer = NetUtils.HeadBuffers.GetBuffer();
			WriteShort(buffer, 0, value);
			dest.Write(buffer, 0, 2);
			NetUtils.HeadBuffers.ReturnBuffer(buffer);
		}
		public static void WriteShort(byte[] destBuffer, int destIndex, short value) {
			destBuffer[destIndex++] = (byte)(value >> 8);
			destBuffer[destIndex] = (byte)value;
		}
		public static short ReadShort(byte[] srcBuffer, int srcIndex) {
			// The cast keeps the low 16 bits, so FF FE reads as -2.
			return (short)((srcBuffer[srcIndex++] << 8) | srcBuffer[srcIndex]);
		}
		public static short ReadShort(Stream src) {
			int size;
			short value = 0;
			byte[] buffer = NetUtils.HeadBuffers.GetBuffer();
			size = src.Read(buffer, 0, 2);
			if (size == 2) {
				value = ReadShort(buffer, 0);
			}
			NetUtils.HeadBuffers.ReturnBuffer(buffer);
			if (size != 2) {
				throw new Exception(string.Format("无法从流中读取short数据（size: {0}）。", size));
			}

			return value;
		}
		#endregion
		#region 字节
		public static void WriteByte(Stream dest, byte value) {
			dest.WriteByte(value);
		}
		public static byte ReadByte(Stream src) {
			// ReadByte returns -1 at end of stream, which throws here instead of becoming 255.
			int value = src.ReadByte();
			if (value < 0) {
				throw new Exception("无法从流中读取byte数据（size: {0}）。");
			}
			return (byte)value;
		}
		#endregion
	}
}
