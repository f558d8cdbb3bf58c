/*
 * Offers a chained way to fill the singleton Context. BeginContext creates the named context if it
 * is absent and returns a data builder whose PutData and RemoveData return itself, and EndContext
 * leads back to the builder, e.g. Create().BeginContext("ui").PutData("score", 5).EndContext().
 * The results of the underlying calls are discarded.
 */
namespace BrataRen.Framework.Context
{

	public class ContextBuilder
	{
		public static ContextBuilder Create()
		{
			return new ContextBuilder();
		}
		
		public ContextDataBuilder BeginContext(string contextName)
		{
			Context context = Context.GetInstance();
			context.CreateContext(contextName);
			return new ContextDataBuilder(this, contextName, context);
		}
	}


	public class ContextDataBuilder
	{
		
		private ContextBuilder contextBuilder = null;

		private Context context = null;

		private string contextName;

		public ContextDataBuilder(ContextBuilder contextBuilder, string contextName, Context context)
		{
			this.contextBuilder = contextBuilder;
			this.contextName = contextName;
			this.context = context;
		}
		
		public ContextDataBuilder PutData(string dataKey, object data, bool updateIfExists = false)
		{
			context.PutData(contextName, dataKey, data, updateIfExists);
			return this;
		}

		public ContextDataBuilder RemoveData(string dataKey)
		{
			context.RemoveData(contextName, dataKey);
			return this;
		}

		public ContextBuilder EndContext()
		{
			return contextBuilder;
		}
	}
}
