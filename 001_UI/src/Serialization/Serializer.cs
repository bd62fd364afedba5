/*
 * Holds a single protobuf-net RuntimeTypeModel, created with the singleton, for shared use.
 */
using ProtoBuf.Meta;

namespace Serialization
{
	public class Serializer : Core.Singleton<Serializer>
	{
		private RuntimeTypeModel m_TypeModel = ProtoBuf.Meta.TypeModel.Create();

		public RuntimeTypeModel typeModel
		{
			get
			{
				return m_TypeModel;		
			}
		}
	}
}
