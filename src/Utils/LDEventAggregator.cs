/*
 * Shares one template-content value across the app through static state and notifies the static
 * event's subscribers each time the value is set.
 */
namespace PeltaVio.Utils
{
    public class LDEventAggregator
    {
        //声明委托
        public delegate void PropertyChangedEventHandler(object e);
        //声明事件
        public static event PropertyChangedEventHandler propertyChangedHandler_templateContent;

        //模板内容
        private static object templateContent;
        public static object TemplateContent
        {
            get
            {
                return templateContent;
            }
            set
            {
                // Every assignment raises the event, even when the value is unchanged; with no
                // subscribers the null-conditional call does nothing.
                templateContent = value;
                //调用委托
                propertyChangedHandler_templateContent?.Invoke(templateContent);
            }
        }
      
    }
}
